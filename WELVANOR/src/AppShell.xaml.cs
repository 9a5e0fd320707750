/*
 * Defines the app's top-level Shell; its layout comes from the paired XAML, which the
 * XamlCompilation attribute compiles at build time.
 */
using WELVANOR.Core.Models;
using WELVANOR.Core.Services;
using WELVANOR.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WELVANOR
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppShell : Shell
    {
        public AppShell()
        {
            // Builds the Shell from its XAML; elements declared in markup don't exist until this
            // runs.
            InitializeComponent();
            
        }

        private void OnNavigating(object sender, ShellNavigatingEventArgs e)
        {

        }
        private void OnNavigated(object sender, ShellNavigatedEventArgs e)
        {

        }
    }
}
