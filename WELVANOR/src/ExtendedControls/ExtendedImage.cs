/*
 * Gives a plain Image the same tap behaviour as the circular variant. Its own TapGestureRecognizer
 * is attached while IsClickable is true. A tap shows the image at half opacity for 50 ms, then
 * raises Clicked and runs Command with CommandParameter or the sender. Tag holds any caller
 * object.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace WELVANOR.ExtendedControls
{
    /// <summary>
    /// Declared without an access modifier, so the class is internal to its assembly.
    /// </summary>
    class ExtendedImage : Image
    {
        /// <summary>
        /// Created once in the constructor and reused, which lets IsClickable detach exactly the
        /// instance it attached.
        /// </summary>
        TapGestureRecognizer tapGestureRecognizer;
        public ExtendedImage()
        {
            this.tapGestureRecognizer = new TapGestureRecognizer();
            this.tapGestureRecognizer.Tapped += TapGestureRecognizer_Tapped;
        }

        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // A false IsClickable ends the handler before any visual feedback or callback.
            if (IsClickable == false)
                return;
            this.Opacity = 0.5;
            await System.Threading.Tasks.Task.Delay(50);
            this.Opacity = 1;
            this.Clicked?.Invoke(this,e);
            // Runs after the Clicked handlers; when CommandParameter is null the argument is the
            // recognizer that raised Tapped.
            this.Command?.Execute(CommandParameter ?? sender);
        }

        public event EventHandler Clicked;
        public static readonly BindableProperty TagProperty =
            BindableProperty.Create(nameof(Tag), typeof(object), typeof(ExtendedImage), null, BindingMode.OneWay);

        public object Tag
        {
            get { return GetValue(TagProperty); }
            set { SetValue(TagProperty, value); }
        }

        /// <summary>
        /// May stay null, in which case a tap only raises Clicked.
        /// </summary>
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(ExtendedImage), null, BindingMode.OneWay);

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(ExtendedImage), null, BindingMode.OneWay);

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }


        /// <summary>
        /// False by default, so taps are ignored until the flag turns true and the change callback
        /// attaches the recognizer.
        /// </summary>
        public static readonly BindableProperty IsClickableProperty =
            BindableProperty.Create(nameof(IsClickable), typeof(bool), typeof(ExtendedImage), false, BindingMode.OneWay, propertyChanged: IsClickablePropertyChanged);

        public bool IsClickable
        {
            get { return (bool)GetValue(IsClickableProperty); }
            set { SetValue(IsClickableProperty, value); }
        }

        private static void IsClickablePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var vObj = (ExtendedImage)bindable;
            if ((bool)newValue == true)
            {
                // Attaches only while its own tap recognizer is absent, which prevents a second copy
                // on a repeated true. Remove on an absent recognizer is a no-op.
                if (!vObj.GestureRecognizers.Contains(vObj.tapGestureRecognizer))
                    vObj.GestureRecognizers.Add(vObj.tapGestureRecognizer);
            }
            else
                vObj.GestureRecognizers.Remove(vObj.tapGestureRecognizer);
        }
    }
}
