/*
 * Backs a ViewCell defined in XAML that runs Command on tap and briefly shows a selection colour.
 * ViewCell_Tapped paints the sender cell's View with SelectedItemBackgroundColor, and OnTapped
 * resets it to BackgroundColor one second after executing Command.
 */
using System;
using System.Threading.Tasks;
using static WELVANOR.RA;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WELVANOR.ExtendedControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExtendedViewCell : ViewCell
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create("Command", typeof(System.Windows.Input.ICommand), typeof(ExtendedViewCell), null, BindingMode.TwoWay);
        public System.Windows.Input.ICommand Command
        {
            get { return (System.Windows.Input.ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create("CommandParameter", typeof(object), typeof(ExtendedViewCell), null, BindingMode.OneWay);
        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }


        public ExtendedViewCell()
        {
            InitializeComponent();
        }

        void ViewCell_Tapped(object sender, EventArgs e)
        {
            var cell = (ViewCell)sender;
            if (cell.View != null)
            {
                cell.View.BackgroundColor = C.SelectedItemBackgroundColor;
            }
        }

        protected override async void OnTapped()
        {
            // Raises the cell's Tapped event first, so any handler on it, such as a highlight,
            // runs before Command executes and before the 1000 ms reset.
            base.OnTapped();
            // Uses the cell itself as the parameter when none is bound.
            Command?.Execute(CommandParameter ?? this);
            await Task.Delay(1000);
            View.BackgroundColor = RA.C.BackgroundColor;
        }
    }
}
