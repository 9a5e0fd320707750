/*
 * Code-behind for a XAML resource dictionary whose constructor loads the compiled XAML entries
 * through InitializeComponent.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WELVANOR.Partners
{	
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LightTheme_renlenia : ResourceDictionary
	{
		public LightTheme_renlenia ()
		{
			InitializeComponent();
		}
	}
}
