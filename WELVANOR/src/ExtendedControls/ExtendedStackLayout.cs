/*
 * Adds tap handling to a StackLayout. Once IsClickable is true, a tap highlights the layout and
 * dims it for 50 ms, raises Clicked and executes Command, then restores its look. The highlight
 * uses the SelectedItemBackgroundColor value from RA.C and is applied only while
 * BackgroundColorSelection is Default. A busy flag drops taps that arrive before the previous one
 * finishes.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace WELVANOR.ExtendedControls
{
    public class ExtendedStackLayout : StackLayout
    {
        public event EventHandler Clicked;
        TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
        bool _isBusy;

        public ExtendedStackLayout()
        {
            tapGestureRecognizer.Tapped += TapGestureRecognizer_Tapped;
        }

        async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            if (!IsClickable || _isBusy )
            {
                return;
            }

            _isBusy = true;
            // Saved before any highlight so the original colour can be put back after the commands
            // run; with a non-Default selection setting it is read but not used.
            var tempColor = BackgroundColor;

            if (BackgroundColorSelection == BackgroundColorSelection.Default)
            {
                BackgroundColor = RA.C.SelectedItemBackgroundColor;
            }

            Opacity = 0.5;
            await Task.Delay(50);

            // Unlike ExtendedLabel, Clicked and Command run while the layout is still dimmed and
            // highlighted, and the command falls back to the layout itself rather than the tap
            // sender when no CommandParameter is set.
            Clicked?.Invoke(this, e);
            Command?.Execute(CommandParameter ?? this);
            Opacity = 1;

            if (BackgroundColorSelection == BackgroundColorSelection.Default)
            {
                BackgroundColor = tempColor;
            }

            _isBusy = false;
        }

        public static readonly BindableProperty CommandProperty = BindableProperty.Create("Command", typeof(System.Windows.Input.ICommand), typeof(ExtendedStackLayout), null, BindingMode.OneWay);
        public System.Windows.Input.ICommand Command
        {
            get { return (System.Windows.Input.ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create("CommandParameter", typeof(object), typeof(ExtendedStackLayout), null, BindingMode.OneWay);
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
        /// Defaults to false; the callback fires only on changes, so taps are ignored until the
        /// property is first set to true.
        /// </summary>
        public static readonly BindableProperty IsClickableProperty = BindableProperty.Create("IsClickable", typeof(bool), typeof(ExtendedStackLayout), false, BindingMode.OneWay, null, (bindable, oldValue, newValue) => IsClickablePropertyChanged(bindable, oldValue, newValue), null);

        static void IsClickablePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var layout = (ExtendedStackLayout)bindable;

            if ((bool)newValue)
            {
                // Adds only while its own tap recognizer is not attached, so setting true repeatedly
                // never stacks a second copy.
                if (!layout.GestureRecognizers.Contains(layout.tapGestureRecognizer))
                {
                    layout.GestureRecognizers.Add(layout.tapGestureRecognizer);
                }
            }
            else
            {
                layout.GestureRecognizers.Remove(layout.tapGestureRecognizer);
            }
        }

        public BackgroundColorSelection BackgroundColorSelection
        {
            get { return (BackgroundColorSelection)GetValue(BackgroundColorSelectionProperty); }
            set { SetValue(BackgroundColorSelectionProperty, value); }
        }

        /// <summary>
        /// Default turns on the temporary highlight during a tap; any other value leaves
        /// BackgroundColor untouched, and only the opacity dims.
        /// </summary>
        public static readonly BindableProperty BackgroundColorSelectionProperty = BindableProperty.Create("BackgroundColorSelection", typeof(BackgroundColorSelection), typeof(ExtendedStackLayout), BackgroundColorSelection.Default, BindingMode.OneWay);
    }
}
