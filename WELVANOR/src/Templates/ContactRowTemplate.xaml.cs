/*
 * Code-behind for a row cell whose layout is defined in compiled XAML.
 */
using WELVANOR.ExtendedControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WELVANOR.Templates
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ContactRowTemplate : ExtendedViewCell
	{
		public ContactRowTemplate()
		{
			// Builds the XAML-defined views; named elements stay null until this runs.
			InitializeComponent();
		}
	}
}
