/*
 * Code-behind for a StackLayout whose children are declared in XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WELVANOR.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MePageMivonixemDDIRowTemplate : StackLayout
    {
        public MePageMivonixemDDIRowTemplate()
        {
            // Creates the children declared in the XAML.
            InitializeComponent();
        }
    }
}
