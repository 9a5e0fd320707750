/*
 * Code-behind for the detailed queue row cell; its constructor only loads the compiled XAML
 * layout.
 */
using WELVANOR.ExtendedControls;
using Xamarin.Forms.Xaml;

namespace WELVANOR.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QueueRowDetailedTemplate : ExtendedViewCell
    {
        public QueueRowDetailedTemplate()
        {
            InitializeComponent();
        }
    }
}
