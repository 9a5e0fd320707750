/*
 * Code-behind for a ResourceDictionary defined in compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WELVANOR.Partners
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LightTheme_cylelor : ResourceDictionary
    {
        public LightTheme_cylelor()
        {
            // Fills the dictionary from its XAML markup.
            InitializeComponent();
        }
    }
}
