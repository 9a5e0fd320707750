/*
 * List row cell whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WELVANOR.Templates
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QueueRowTemplate : ExtendedControls.ExtendedViewCell
    {
        public QueueRowTemplate()
		{
			// Builds the cell's views from the XAML markup.
			InitializeComponent ();
		}
    }
}
