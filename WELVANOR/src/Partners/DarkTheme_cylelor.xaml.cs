/*
 * Defines a resource dictionary whose entries come from its XAML, compiled ahead of runtime.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WELVANOR.Partners
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DarkTheme_cylelor : ResourceDictionary
    {
        public DarkTheme_cylelor()
        {
            // Without this call, none of the entries declared in the XAML are added.
            InitializeComponent();
        }
    }
}
