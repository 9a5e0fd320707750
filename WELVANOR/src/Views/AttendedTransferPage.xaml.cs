using Xamarin.Forms.Xaml;

namespace WELVANOR.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AttendedTransferPage : BasePage
    {
        public AttendedTransferPage()
        {
            InitializeComponent();
        }

        // Back cancels the consultation; the page is closed by the transfer view model when the
        // consultation's leg ends, which keeps its count of shown pages right.
        protected override bool OnBackButtonPressed()
        {
            RA.L.TransfercallHandler.TransfercallViewModel?.CancelAttendedTransferCommand?.Execute(null);
            return true;
        }
    }
}
