using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WELVANOR.Partners
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DarkTheme_mivonix : ResourceDictionary
    {
        /// <summary>
        /// Builds the mivonix dark palette; keys must match the cylelor theme so lookups resolve.
        /// </summary>
        public DarkTheme_mivonix()
        {
            InitializeComponent();
        }
    }
}
