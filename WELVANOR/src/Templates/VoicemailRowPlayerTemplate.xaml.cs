/*
 * Code-behind for a ViewCell whose content is declared in its paired XAML file.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WELVANOR.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VoicemailRowPlayerTemplate : ViewCell
    {
        public VoicemailRowPlayerTemplate()
        {
            // Loads the XAML-declared layout into this cell.
            InitializeComponent();
        }
    }
}
