/*
 * Xamarin.Forms page with compiled XAML whose constructor builds the UI, then calls RA.TrackEvent
 * once with its name.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WELVANOR.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AdvancedSettingsPage : BasePage
    {
        public AdvancedSettingsPage()
        {
            // Builds the controls declared in this page's XAML markup.
            InitializeComponent();
            RA.TrackEvent("AdvancedSettingsPage");
        }
    }
}
