/*
 * Code-behind for an ExtendedViewCell whose layout is defined in XAML that is compiled at build
 * time.
 */
using WELVANOR.ExtendedControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WELVANOR.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QueueMemberDeleteTemplate : ExtendedViewCell
    {
        public QueueMemberDeleteTemplate()
        {
            // Builds the cell's views from the XAML, so named elements exist only after this call.
            InitializeComponent();
        }
    }
}
