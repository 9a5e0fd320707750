/*
 * A label-derived template whose look comes from build-time compiled XAML, loaded by its
 * constructor.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WELVANOR.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MivonixemStateTemplate : WELVANOR.ExtendedControls.ExtendedLabel
    {
        public MivonixemStateTemplate()
        {
            // Applies the paired XAML markup, which the label otherwise would not get.
            InitializeComponent();
        }
    }
}
