/*
 * Shows connection details. The page binds to a nested view model that copies two connection
 * managers from RA.L and the endpoint host when it is constructed, then passes its own name to
 * RA.TrackEvent.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using WELVANOR.ViewModels;
using WELVANOR.Services;

namespace WELVANOR.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutPage : BasePage
    {
        AboutViewModel viewmodel;

        public AboutPage()
        {
            InitializeComponent();

            viewmodel = new AboutViewModel();
            BindingContext = viewmodel;

            RA.TrackEvent(nameof(AboutPage));
        }
        

        class AboutViewModel : BaseViewModel
        {
            public AboutViewModel()
            {
                Asterisks = RA.L.AsteriskConnectionManager;
                Communicator = RA.L.CommunicatorConnectionManager;

                // Host is copied once, so later changes to the endpoint host do not reach this
                // page.
                Host = Endpoint.Instance.Host;
            }

            public ConnectionManager Asterisks { get; set; }
            public ConnectionManager Communicator { get; set; }

            public string Host { get; set; }
        }
    }
}
