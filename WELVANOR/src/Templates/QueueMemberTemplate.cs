using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WELVANOR.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class QueueMemberTemplate : ExtendedControls.ExtendedViewCell
	{
		public QueueMemberTemplate ()
		{
			// Builds the XAML row; the bound item supplies Mivonixem and Description.
			InitializeComponent ();	
		}
	}
}
