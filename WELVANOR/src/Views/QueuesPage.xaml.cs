/*
 * Page for the queues view; passes its Navigation to the QueuesViewModel binding context and keeps
 * L.IsQueuesPageAppearingFlag true only while the page is shown.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using static WELVANOR.RA;
using WELVANOR.ViewModels;

namespace WELVANOR.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class QueuesPage : BasePage
    {
        public QueuesPage ()
		{
			InitializeComponent ();
			(BindingContext as QueuesViewModel).Navigation = Navigation;
		}

        protected override void OnAppearing()
        {
            base.OnAppearing();
            L.IsQueuesPageAppearingFlag = true;
            // Clearing the selection lets the same row be tapped again after returning.
            queuesview.ListView.SelectedItem = null;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            L.IsQueuesPageAppearingFlag = false;
        }
    }
}
