/*
 * Code-behind for a StackLayout whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WELVANOR.Templates
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CallHistoryRowTemplate : StackLayout
	{
		public CallHistoryRowTemplate()
		{
			// Builds the child views declared in the paired XAML markup.
			InitializeComponent();
		}
	}
}
