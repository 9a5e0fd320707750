/*
 * Xamarin.Forms page whose layout comes from its compiled XAML, built on a shared base page.
 */
using WELVANOR.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WELVANOR.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactsVisibilityPage : BasePage
    {
        public ContactsVisibilityPage()
        {
            // Builds the XAML-defined controls, so it must run before any named element is used.
            InitializeComponent();
        }
    }
}
