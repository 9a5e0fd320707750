/*
 * Code-behind for a compiled XAML page based on BasePage; it adds no behaviour of its own.
 */
using WELVANOR.ExtendedControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WELVANOR.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QueuesVisibilityPage : BasePage
    {
        public QueuesVisibilityPage()
        {
            // Loads the controls declared in XAML; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
