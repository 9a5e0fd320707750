/*
 * Voicemail page that builds its compiled XAML layout when constructed, then passes its name to
 * RA.TrackEvent.
 */
using Xamarin.Forms.Xaml;

namespace WELVANOR.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VoicemailPage : WELVANOR.Views.BasePage {
        public VoicemailPage() {
            // Creates the XAML-defined controls, so it must run before code that uses them.
            this.InitializeComponent();
			RA.TrackEvent("VoicemailPage");
        }
    }
}
