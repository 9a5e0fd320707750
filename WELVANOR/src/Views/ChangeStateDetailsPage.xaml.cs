using WELVANOR.Models;
using WELVANOR.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WELVANOR.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangeStateDetailsPage : BasePage
    {
        /// <summary>
        /// A null schedule row sets the state anew; a row opens its schedule for editing.
        /// </summary>
        public ChangeStateDetailsPage(EmployeeState employeeState, StateScheduleRow stateScheduleRow)
        {
            InitializeComponent();
            ((ChangeStateDetailsViewModel)BindingContext).Init(RA.L.LoggedInContact, employeeState, stateScheduleRow);
            backtoolbar.Text = (string)new Converters.EmployeeStateTextConverter().Convert(employeeState, typeof(string), null, null);
            RA.TrackEvent(nameof(ChangeStateDetailsPage), null);
        }
    }
}
