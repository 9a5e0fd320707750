/*
 * Code-behind for a XAML-defined page whose markup is compiled at build time.
 */
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WELVANOR.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GroupsVisibilityPage : BasePage
    {
        public GroupsVisibilityPage()
        {
            // Builds the controls declared in the page's XAML; without this call the page stays
            // empty.
            this.InitializeComponent();
        }
    }
}
