/*
 * Code-behind for a compiled XAML page; each construction passes the page name to RA.TrackEvent.
 */
using Xamarin.Forms.Xaml;

namespace WELVANOR.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LogPreferencesPage : BasePage
	{
		public LogPreferencesPage()
		{
			InitializeComponent();


			// Runs once per new instance, not each time the page appears.
			RA.TrackEvent("LogPreferencesPage", null);
		}
	}
}
