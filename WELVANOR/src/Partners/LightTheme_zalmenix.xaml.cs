/*
 * Code-behind for a second Xamarin.Forms resource dictionary, also backed by compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WELVANOR.Partners
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LightTheme_zalmenix : ResourceDictionary
    {
        public LightTheme_zalmenix()
        {
            // Adds the paired XAML's resources to this dictionary when it is constructed.
            InitializeComponent();
        }
    }
}
