/*
 * A StackLayout whose content comes entirely from its compiled XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WELVANOR.Templates
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CallHistoryListViewGroupHeaderTemplate : StackLayout
    {
		public CallHistoryListViewGroupHeaderTemplate()
		{
			// Loads the children defined in XAML; without this call the layout stays empty.
			InitializeComponent();
		}
	}
}
