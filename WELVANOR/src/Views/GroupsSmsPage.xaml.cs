using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WELVANOR.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GroupsSmsPage : BasePage
    {
        public GroupsSmsPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Clearing the selection lets the same group raise a selection again when the page
            // returns.
            listview.SelectedItem = null;
        }
    }
}
