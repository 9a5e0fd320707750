/*
 * Code-behind for an ExtendedLabel defined in XAML that is compiled at build time.
 */
using WELVANOR.ExtendedControls;
using Xamarin.Forms.Xaml;

namespace WELVANOR.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmployeeStateIconTemplate : ExtendedLabel
    {
        public EmployeeStateIconTemplate()
        {
            // Applies the markup from the paired XAML file.
            InitializeComponent();
        }
    }
}
