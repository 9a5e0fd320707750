/*
 * Code-behind for an ExtendedLabel whose XAML markup is compiled into the assembly.
 */
using WELVANOR.ExtendedControls;
using Xamarin.Forms.Xaml;

namespace WELVANOR.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmployeeStateTextTemplate : ExtendedLabel
    {
        public EmployeeStateTextTemplate()
        {
            // Sets up the label from its paired XAML.
            InitializeComponent();
        }
    }
}
