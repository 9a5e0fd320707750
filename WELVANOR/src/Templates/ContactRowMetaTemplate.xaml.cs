/*
 * A list cell built on ExtendedViewCell, whose layout comes from XAML compiled at build time.
 */
using WELVANOR.ExtendedControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WELVANOR.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactRowMetaTemplate : ExtendedViewCell
    {
        public ContactRowMetaTemplate()
        {
            // Builds the views declared in the paired XAML file.
            InitializeComponent();
        }
    }
}
