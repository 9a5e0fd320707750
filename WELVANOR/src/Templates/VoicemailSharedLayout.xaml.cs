/*
 * Code-behind for a reusable Grid layout, whose constructor just builds the children declared in
 * its compiled XAML markup.
 */
using WELVANOR.Converters;
using WELVANOR.ViewModels;



using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WELVANOR.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VoicemailSharedLayout : Grid
    {
        public VoicemailSharedLayout()
        {
            // Builds the markup-declared children; without this call the grid stays empty.
            this.InitializeComponent();
        }
    }
}
