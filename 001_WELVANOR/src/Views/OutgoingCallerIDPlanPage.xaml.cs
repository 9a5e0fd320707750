using WELVANOR.ViewModels;


using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WELVANOR.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OutgoingCallerIDPlanPage : BasePage
    {
        public OutgoingCallerIDPlanPage(OutgoingCallerIDPlanViewModel viewModel)
        {
            InitializeComponent();

            // Must follow InitializeComponent, which sets the XAML-declared view model; this
            // replaces it with the injected one.
            BindingContext = viewModel;
        }
    }
}
