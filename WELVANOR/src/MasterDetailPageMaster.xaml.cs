/*
 * Loads the menu page's XAML, then gives the page's Navigation to the view model found in its
 * binding context.
 */
using WELVANOR.Views;
using WELVANOR.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace WELVANOR
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MasterDetailPageMaster : BasePage
    {
        public ListView ListView { get { return listView; } }
        public MasterDetailPageMaster()
        {
            InitializeComponent();
            
            // Get the Viewmodel
            var _viewModel = BindingContext as MasterDetailPageMasterViewModel;
            // The binding context must be a MasterDetailPageMasterViewModel by now; any other
            // value makes the as-cast yield null and this assignment throw.
            _viewModel.Navigation = Navigation;
        }
    }
}
