/*
 * Code-behind for a compiled XAML page whose constructor builds the layout, then passes on the
 * page name.
 */
using WELVANOR.ExtendedControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WELVANOR.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppearancePage : BasePage
    {
        public AppearancePage()
        {
            // Runs first so the controls defined in the markup exist before the next call.
            InitializeComponent();
            // nameof gives the literal "AppearancePage".
            RA.TrackEvent(nameof(AppearancePage));
        }
    }
}
