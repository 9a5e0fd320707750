using WELVANOR.ViewModels;


using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WELVANOR.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OutgoingCallerIDPlanPage : BasePage
    {
        public OutgoingCallerIDPlanPage(Models.OutgoingCallerIDSchedule schedule)
        {
            InitializeComponent();

            // Must follow InitializeComponent, which sets the XAML-declared view model; a null
            // schedule starts a new plan.
            ((OutgoingCallerIDPlanViewModel)BindingContext).Init(schedule);
        }
    }
}
