/*
 * Xamarin.Forms Shell whose constructor builds the content declared in its build-time-compiled
 * XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WELVANOR
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppShell : Shell
    {
        public AppShell()
        {
            // Loads the XAML markup into this instance.
            InitializeComponent();
        }
    }
}
