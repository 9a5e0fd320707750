/*
 * A page whose content and view model come only from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WELVANOR.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LanguagePage : BasePage
    {
        public LanguagePage()
        {
            InitializeComponent();
        }
    }
}
