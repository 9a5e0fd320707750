/*
 * Code-behind for a XAML page: the constructor loads the compiled layout, then passes the page's
 * type name to RA.TrackEvent with no extra data.
 */
using WELVANOR.Templates;
using WELVANOR.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WELVANOR.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DatetimeSelectionPage : BasePage
	{
		public DatetimeSelectionPage()
		{
			InitializeComponent();
			RA.TrackEvent(nameof(DatetimeSelectionPage), null);
		}
	}
}
