/*
 * Holds a second Xamarin.Forms resource dictionary, built the same way, with entries declared in
 * its own XAML.
 */
using System.Runtime.CompilerServices;
using Xamarin.Forms.Xaml;

namespace WELVANOR.Partners
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DarkTheme_dalnotra : global::Xamarin.Forms.ResourceDictionary
    {
        public DarkTheme_dalnotra()
        {
            // Fills the dictionary from its XAML, so lookups only see entries once construction
            // completes.
            InitializeComponent();
        }
    }
}
