/*
 * A list row cell whose layout and bindings come only from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WELVANOR.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VoicemailRowTemplate : ViewCell
    {
        public VoicemailRowTemplate()
        {
            InitializeComponent();
        }
    }
}
