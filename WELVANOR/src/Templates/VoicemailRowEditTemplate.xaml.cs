/*
 * Code-behind for a Xamarin.Forms list cell whose layout is defined in compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WELVANOR.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VoicemailRowEditTemplate : ViewCell
    {
        public VoicemailRowEditTemplate()
        {
            // Builds the cell's content from its XAML; without this call the cell shows nothing.
            InitializeComponent();
        }
    }
}
