/*
 * Code-behind for a drawer page that exposes its list view and hands the page's navigation to its
 * view model.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using WELVANOR.Views;

namespace WELVANOR.Main
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SideDrawerPage : BasePage
    {
        public ListView ListView => listView;

        public SideDrawerPage()
        {
            // This runs before the cast below, which throws unless the binding context is then a
            // SideDrawerViewModel.
            InitializeComponent();

            (BindingContext as SideDrawerViewModel).Navigation = this.Navigation;
        }
    }
}
