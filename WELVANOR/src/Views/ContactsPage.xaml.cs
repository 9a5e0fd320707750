/*
 * Code-behind for the contacts page: after loading its XAML it hands the page's navigation to the
 * view model, and clears the list selection each time it appears.
 */
using WELVANOR.Behaviors;
using WELVANOR.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WELVANOR.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactsPage : BasePage
    {
        public ContactsPage()
        {
            InitializeComponent();

            (this.BindingContext as ContactsViewModel).Navigation = this.Navigation;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Resetting the selection means no contact stays marked as selected when the user
            // returns to this page.
            contactsview.ListView.SelectedItem = null;
        }
    }
}
