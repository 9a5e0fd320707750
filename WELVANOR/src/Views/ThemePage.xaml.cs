/*
 * A page whose XAML markup is compiled at build time.
 */
namespace WELVANOR.Views {
	using Xamarin.Forms.Xaml;
	
	
	[XamlCompilationAttribute(XamlCompilationOptions.Compile)]
	public partial class ThemePage : BasePage {
		
		public ThemePage() {
			// Builds the page's XAML-defined controls, so it must run before they are used.
			this.InitializeComponent();
		}
	}
}
