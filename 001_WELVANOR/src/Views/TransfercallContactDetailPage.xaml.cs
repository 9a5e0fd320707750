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

        // Leaving this page counts as a pop in the transfer navigation.
        void BackToolbarTemplate_Clicked(object sender, System.EventArgs e)
        {
            RA.L.TransfercallHandler.Navigation?.Popped();
        }
    }
}
