/*
 * Cell code-behind whose only job is loading its build-time-compiled XAML layout when constructed.
 */
using WELVANOR.ExtendedControls;
using Xamarin.Forms.Xaml;

namespace WELVANOR.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactRowImageTemplate : ExtendedViewCell
    {
        public ContactRowImageTemplate()
        {
            InitializeComponent();
        }
    }
}
