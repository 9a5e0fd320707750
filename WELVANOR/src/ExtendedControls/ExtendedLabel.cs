/*
 * Extends the Xamarin.Forms Label with an opt-in tap action and a font chosen by enum. Setting
 * IsClickable to true attaches a TapGestureRecognizer that belongs to this label. Each tap then
 * dims the label for 50 ms, raises Clicked and runs Command, and a busy flag drops taps that
 * arrive in the meantime. Whenever ExtendedFontFamily changes, it is turned into a platform font
 * name through TextHelper, and Tag is plain storage that the class never reads.
 */
using System;
using System.Threading.Tasks;
using WELVANOR.Helpers;
using Xamarin.Forms;

namespace WELVANOR.ExtendedControls
{
    public class ExtendedLabel : Label
    {
        /// <summary>
        /// Created once per label and subscribed in the constructor; IsClickable only attaches or
        /// detaches this same instance, so the handler is never subscribed twice.
        /// </summary>
        public TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
        public event EventHandler Clicked;
        /// <summary>
        /// True from the start of a handled tap until Command has run; taps that arrive during the
        /// 50 ms delay see it and return at once.
        /// </summary>
        bool _isBusy;

        public static readonly BindableProperty TagProperty = BindableProperty.Create("Tag", typeof(object), typeof(ExtendedLabel),null,BindingMode.OneWay);
        public object Tag
        {
            get { return GetValue(TagProperty); }
            set { SetValue(TagProperty, value); }
        }

        public static readonly BindableProperty CommandProperty = BindableProperty.Create("Command", typeof(System.Windows.Input.ICommand),typeof(ExtendedLabel),null,BindingMode.OneWay);
        public System.Windows.Input.ICommand Command
        {
            get { return (System.Windows.Input.ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create("CommandParameter", typeof(object), typeof(ExtendedLabel), null, BindingMode.OneWay);
        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        public bool IsClickable
        {
            get { return (bool)GetValue(IsClickableProperty); }
            set { SetValue(IsClickableProperty, value); }
        }

        /// <summary>
        /// Defaults to false, and the change callback runs only when the value actually changes, so
        /// a new label has no recognizer attached and ignores taps until IsClickable is set to
        /// true.
        /// </summary>
        public static readonly BindableProperty IsClickableProperty = BindableProperty.Create("IsClickable", typeof(bool), typeof(ExtendedLabel), false, BindingMode.OneWay, null, (bindable, oldValue, newValue) => IsClickablePropertyChanged(bindable, oldValue, newValue), null);

        static void IsClickablePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var label = (ExtendedLabel)bindable;

            if ((bool)newValue)
            {
                // Adds only while its own tap recognizer is not attached, so setting true repeatedly
                // never stacks a second copy.
                if (!label.GestureRecognizers.Contains(label.tapGestureRecognizer))
                {
                    label.GestureRecognizers.Add(label.tapGestureRecognizer);
                }
            }
            else
            {
                label.GestureRecognizers.Remove(label.tapGestureRecognizer);
            }
        }

        public ExtendedFontFamily ExtendedFontFamily
        {
            get { return (ExtendedFontFamily)GetValue(ExtendedFontFamilyProperty); }
            set { SetValue(ExtendedFontFamilyProperty, value); }
        }

        /// <summary>
        /// The callback does not run for the default SystemDefaultFont, so FontFamily keeps the
        /// Label's own default until a different enum value is assigned.
        /// </summary>
        public static readonly BindableProperty ExtendedFontFamilyProperty = BindableProperty.Create("ExtendedFontFamily", typeof(ExtendedFontFamily), typeof(ExtendedLabel), ExtendedFontFamily.SystemDefaultFont, BindingMode.OneWay, null, (bindable, oldValue, newValue) => ExtendedFontFamilyPropertyChanged(bindable, oldValue, newValue), null);

        static void ExtendedFontFamilyPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var label = (ExtendedLabel)bindable;
            var extendedFontFamily = (ExtendedFontFamily)newValue;
            label.FontFamily = TextHelper.GetExtendedFontFamilyName(extendedFontFamily);
        }

        public ExtendedLabel()
        {
            tapGestureRecognizer.Tapped += TapGestureRecognizer_Tapped;
        }

        async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            if (!IsClickable || _isBusy)
            {
                return;
            }

            _isBusy = true;
            Opacity = 0.5;
            await Task.Delay(50);

            Opacity = 1;
            Clicked?.Invoke(this, e);
            // Falls back to the tap event's sender when no CommandParameter is bound.
            Command?.Execute(CommandParameter ?? sender);

            _isBusy = false;
        }
    }
}
