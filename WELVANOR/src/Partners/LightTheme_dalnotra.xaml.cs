/*
 * Backs a XAML resource dictionary whose constructor loads the entries declared in its paired
 * markup, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WELVANOR.Partners
{
	[XamlCompilation ( XamlCompilationOptions.Compile )]
	public partial class LightTheme_dalnotra : ResourceDictionary
	{
		public LightTheme_dalnotra ()
		{
			InitializeComponent ();
		}
	}
}
