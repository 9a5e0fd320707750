/*
 * Adds tap handling to a circular image. A TapGestureRecognizer created in the constructor is
 * attached only while IsClickable is true. Each tap dims the image briefly, then raises Clicked
 * and executes Command. Tag is a free-form value for the caller.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace WELVANOR.ExtendedControls
{
    public class ExtendedCircleImage : ImageCircle.Forms.Plugin.Abstractions.CircleImage
    {
        /// <summary>
        /// One recognizer per instance, created once, so IsClickable can add and remove the same
        /// object.
        /// </summary>
        TapGestureRecognizer tapGestureRecognizer;
        public ExtendedCircleImage()
        {
            this.tapGestureRecognizer = new TapGestureRecognizer();
            this.tapGestureRecognizer.Tapped += TapGestureRecognizer_Tapped;
        }

        /// <summary>
        /// async void so it can await the delay inside an event handler; after the 50 ms flash at
        /// half opacity, Clicked runs before Command.
        /// </summary>
        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Returns without the flash or any callback when IsClickable is false.
            if (IsClickable == false)
                return;
            this.Opacity = 0.5;
            await System.Threading.Tasks.Task.Delay(50);
            this.Opacity = 1;
            this.Clicked?.Invoke(this, e);
            // Passes CommandParameter when it is set; otherwise it passes the sender, which here
            // is the tap recognizer, not the image.
            this.Command?.Execute(CommandParameter ?? sender);
        }

        public event EventHandler Clicked;
        public static readonly BindableProperty TagProperty =
            BindableProperty.Create(nameof(Tag), typeof(object), typeof(ExtendedCircleImage), null, BindingMode.OneWay);

        public object Tag
        {
            get { return GetValue(TagProperty); }
            set { SetValue(TagProperty, value); }
        }

        /// <summary>
        /// Optional; when it is null a tap still raises Clicked.
        /// </summary>
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(ExtendedCircleImage), null, BindingMode.OneWay);

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(ExtendedCircleImage), null, BindingMode.OneWay);

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        /// <summary>
        /// Defaults to false, so a new image ignores taps until IsClickable is set to true, which
        /// attaches the recognizer.
        /// </summary>
        public static readonly BindableProperty IsClickableProperty =
            BindableProperty.Create(nameof(IsClickable), typeof(bool), typeof(ExtendedCircleImage), false, BindingMode.OneWay, propertyChanged: IsClickablePropertyChanged);

        public bool IsClickable
        {
            get { return (bool)GetValue(IsClickableProperty); }
            set { SetValue(IsClickableProperty, value); }
        }

        private static void IsClickablePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var vObj = (ExtendedCircleImage)bindable;
            if ((bool)newValue == true)
            {
                // Adds the recognizer only while it is not attached, so setting true twice never
                // attaches a duplicate. Removing it when it is absent changes nothing.
                if (!vObj.GestureRecognizers.Contains(vObj.tapGestureRecognizer))
                    vObj.GestureRecognizers.Add(vObj.tapGestureRecognizer);
            }
            else
                vObj.GestureRecognizers.Remove(vObj.tapGestureRecognizer);
        }
    }
}
