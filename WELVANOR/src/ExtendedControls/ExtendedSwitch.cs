/*
 * Wraps Switch so that toggles are passed on as its own Toggled event plus a Command call, while
 * IsToggledOnLayoutOnly sets the switch state without triggering either. The coerce callback
 * detaches the forwarding handler, assigns IsToggled, then reattaches it.
 */
using System;
using Xamarin.Forms;

namespace WELVANOR.ExtendedControls
{
    public class ExtendedSwitch : Switch
    {
        /// <summary>
        /// Hides the base event through new: subscribers holding an ExtendedSwitch reference get
        /// only forwarded toggles, while those subscribing through a Switch reference still see
        /// every change, including ones made through IsToggledOnLayoutOnly.
        /// </summary>
        public new event EventHandler<ToggledEventArgs> Toggled;

        public static readonly BindableProperty TagProperty = BindableProperty.Create("Tag", typeof(object), typeof(ExtendedSwitch), null, BindingMode.OneWay);
        public object Tag
        {
            get { return GetValue(TagProperty); }
            set { SetValue(TagProperty, value); }
        }

        public static readonly BindableProperty IsToggledOnLayoutOnlyProperty = BindableProperty.Create("IsToggledOnLayoutOnly", typeof(bool), typeof(ExtendedSwitch), false, BindingMode.OneWay, null, null, null, (bindable, value) => IsToggledOnLayoutOnlyCoerceValueCallBack(bindable, value));

        public static readonly BindableProperty CommandProperty = BindableProperty.Create("Command", typeof(System.Windows.Input.ICommand), typeof(ExtendedSwitch), null, BindingMode.OneWay);
        public System.Windows.Input.ICommand Command
        {
            get { return (System.Windows.Input.ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create("CommandParameter", typeof(object), typeof(ExtendedSwitch), null, BindingMode.OneWay);
        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        public bool IsToggledOnLayoutOnly
        {
            get { return (bool)GetValue(IsToggledOnLayoutOnlyProperty); }
            set { SetValue(IsToggledOnLayoutOnlyProperty, value); }
        }

        /// <summary>
        /// Runs as the coerce step of each IsToggledOnLayoutOnly assignment and returns the value
        /// unchanged; its real work is the change to IsToggled. For example, setting it to true on
        /// a switch that is off turns the switch on, but ToggleChangeEvent is detached at that
        /// moment, so Command does not execute.
        /// </summary>
        static object IsToggledOnLayoutOnlyCoerceValueCallBack(BindableObject bindable, object value)
        {
            var extendedSwitch = (ExtendedSwitch)bindable;
            extendedSwitch.DisableToggleEvent();
            extendedSwitch.IsToggled = (bool)value;
            extendedSwitch.EnableToggleEvent();
            return value;
        }

        void DisableToggleEvent()
        {
            base.Toggled -= ToggleChangeEvent;
        }

        void EnableToggleEvent()
        {
            base.Toggled += ToggleChangeEvent;
        }

        public ExtendedSwitch()
        {
            base.Toggled += ToggleChangeEvent;
        }

        void ToggleChangeEvent(object sender, ToggledEventArgs e)
        {
            Toggled?.Invoke(this, e);
            Command?.Execute(CommandParameter ?? this);
        }
    }
}
