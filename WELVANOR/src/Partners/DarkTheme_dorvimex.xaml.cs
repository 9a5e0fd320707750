/*
 * Code-behind for a compiled XAML resource dictionary, whose resources InitializeComponent loads
 * during construction.
 */
using Xamarin.Forms.Xaml;

namespace WELVANOR.Partners
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DarkTheme_dorvimex : Xamarin.Forms.ResourceDictionary
	{
		public DarkTheme_dorvimex()
		{
			InitializeComponent();
		}
	}
}
