/*
 * Holds a Xamarin.Forms resource dictionary whose entries are declared in XAML and compiled ahead
 * of time.
 */
using System.Runtime.CompilerServices;
using Xamarin.Forms.Xaml;

namespace WELVANOR.Partners
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DarkTheme_calveren : global::Xamarin.Forms.ResourceDictionary
    {
        public DarkTheme_calveren()
        {
            // Loads the XAML-declared resources into this dictionary; without this call it stays
            // empty.
            InitializeComponent();
        }
    }
}
