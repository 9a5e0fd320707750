using WELVANOR.Models;
using Xamarin.Forms.Xaml;

namespace WELVANOR.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransfercallContactDetailPage : BasePage
    {
        public TransfercallContactDetailPage(Contact contact)
        {
            InitializeComponent();
            BindingContext = contact;
            backtoolbar.Text = contact.Name;
        }

        // The hardware back button counts the pop the same way.
        protected override bool OnBackButtonPressed()
        {
            BackToolbarTemplate_Clicked(null, null);
            return base.OnBackButtonPressed();
        }

        // Leaving this page counts as a pop in the transfer navigation.
        void BackToolbarTemplate_Clicked(object sender, System.EventArgs e)
        {
            RA.L.TransfercallHandler.Navigation?.Popped();
        }
    }
}
