/*
 * The constructor refreshes the change-state view model's selected state once; each appearance
 * runs the embedded schedules view model's appearing command.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WELVANOR.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StatesPage : BasePage
    {
        public StatesPage()
        {
            InitializeComponent();
            ((ViewModels.ChangeStateViewModel)BindingContext).RefreshEmployeeStateSelection();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            ((ViewModels.StateSchedulesViewModel)schedules.BindingContext).AppearingCommand.Execute(null);
        }
    }
}
