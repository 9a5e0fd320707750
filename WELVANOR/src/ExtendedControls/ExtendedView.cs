/*
 * Provides a View with no content that has the same opt-in tap behaviour as the other extended
 * controls. IsClickable attaches a TapGestureRecognizer that belongs to this view, and each tap
 * dims the view to half opacity for 50 ms before raising Clicked and executing Command. Tag is
 * stored for callers and not read here.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace WELVANOR.ExtendedControls
{
    public class ExtendedView : View
    {
        public event EventHandler Clicked;
        /// <summary>
        /// Subscribed once in the constructor and afterwards only attached to or detached from
        /// GestureRecognizers, so toggling IsClickable never duplicates the handler.
        /// </summary>
        TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();

        public static readonly BindableProperty TagProperty = BindableProperty.Create("Tag", typeof(object), typeof(ExtendedView), null, BindingMode.OneWay);
        public object Tag
        {
            get { return GetValue(TagProperty); }
            set { SetValue(TagProperty, value); }
        }

        public static readonly BindableProperty CommandProperty = BindableProperty.Create("Command", typeof(System.Windows.Input.ICommand), typeof(ExtendedView), null, BindingMode.OneWay);
        public System.Windows.Input.ICommand Command
        {
            get { return (System.Windows.Input.ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create("CommandParameter", typeof(object), typeof(ExtendedView), null, BindingMode.OneWay);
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
        /// False by default, and the change callback is not invoked for the default, so a new view
        /// has no recognizer until IsClickable becomes true.
        /// </summary>
        public static readonly BindableProperty IsClickableProperty = BindableProperty.Create("IsClickable", typeof(bool), typeof(ExtendedView), false, BindingMode.OneWay, null, (bindable, oldValue, newValue) => IsClickablePropertyChanged(bindable, oldValue, newValue), null);

        static void IsClickablePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (ExtendedView)bindable;

            if ((bool)newValue)
            {
                // Adds only while its own tap recognizer is not attached, so setting true repeatedly
                // never stacks a second copy.
                if (!view.GestureRecognizers.Contains(view.tapGestureRecognizer))
                {
                    view.GestureRecognizers.Add(view.tapGestureRecognizer);
                }
            }
            else
            {
                view.GestureRecognizers.Remove(view.tapGestureRecognizer);
            }
        }

        public ExtendedView()
        {
            tapGestureRecognizer.Tapped += TapGestureRecognizer_Tapped;
        }

        /// <summary>
        /// No busy flag guards this handler, so a second tap during the 50 ms delay starts its own
        /// cycle, and Clicked and Command run once per tap.
        /// </summary>
        async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            if (!IsClickable)
            {
                return;
            }

            Opacity = 0.5;
            await Task.Delay(50);

            Opacity = 1;

            Clicked?.Invoke(this, e);
            // Falls back to the tap event's sender when no CommandParameter is set.
            Command?.Execute(CommandParameter ?? sender);
        }
    }
}
