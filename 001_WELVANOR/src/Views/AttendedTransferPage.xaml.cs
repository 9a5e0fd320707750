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
    }
}
