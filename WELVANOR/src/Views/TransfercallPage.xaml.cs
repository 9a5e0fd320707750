/*
 * Hosts the call-transfer page: the constructor clears the contact search text, turns on the iOS
 * safe area and marks the transfer pages as appearing, and each appearance clears both list
 * selections. The hardware back button and the back toolbar share one handler that clears that
 * flag and unwinds navigation. TickEndTimer keeps a self-extending timer that clears the running
 * flag once activity stops and the page is gone.
 */
using System;
using WELVANOR.ExtendedControls;
using WELVANOR.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WELVANOR.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransfercallPage : BasePage
    {
        private int intervalCounts;  //This is need to figure out how many intervals have be done to restame the timer
        private bool timerIsStarted; //This is to indicate if the Timer is Created
        /// <summary>
        /// Length of one quiet window; a window with at least one TickEndTimer call keeps the timer
        /// alive for another window.
        /// </summary>
        private readonly TimeSpan interval = TimeSpan.FromSeconds(5);

        public TransfercallPage()
        {
            InitializeComponent();

            //Reset The Contacts SearchModel To Clear Search Text
            RA.L.ContactsViewModel.SearchText = string.Empty;
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);

            RA.L.TransfercallHandler.TransfercallPagesAppearingFlag = true;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();           

            contactsview.ListView.SelectedItem = null;
            queuesview.ListView.SelectedItem = null;
            RA.L.TransfercallHandler.TransfercallViewModel?.ResetFlags();
        }

        protected override bool OnBackButtonPressed()
        {
            // Routes the hardware back button through the toolbar handler so both exits clear the
            // appearing flag and navigation state.
            BackToolbarTemplate_Clicked(null, null);
            return base.OnBackButtonPressed();
        }

        void BackToolbarTemplate_Clicked(object sender, System.EventArgs e)
        {
            RA.L.TransfercallHandler.TransfercallPagesAppearingFlag = false;
            RA.L.TransfercallHandler.Navigation?.Popped();
            RA.L.TransfercallHandler.Navigation?.ResetNavigationCount();
            RA.Commands.AutoHideSideDrawerCommand.Execute(null);
        }

        public void TickEndTimer()
        {
            if (RA.L.TransfercallHandler.TransfercallRunningFlag)
            {
                if (timerIsStarted)
                {
                    // Only counts activity here; the timer callback reads and clears this count.
                    intervalCounts++; //If some one clicked then it will know.
                }
                else
                {
                    //Start the Timer if not already if Done
                    timerIsStarted = true;
                    Device.StartTimer(interval, () =>
                    {
                        // Example: a call at 0s starts the timer and a call at 3s sets the count
                        // to 1, so the 5s tick resets it and repeats; with no calls before 10s the
                        // timer stops.
                        if (intervalCounts > 0)
                        {
                            intervalCounts = 0;
                            return true;
                        }

                        // The running flag is cleared only when the transfer pages are no longer
                        // shown.
                        if (!RA.L.TransfercallHandler.TransfercallPagesAppearingFlag)
                        {                           
                            RA.L.TransfercallHandler.TransfercallRunningFlag = false;
                        }

                        timerIsStarted = false;
                        return false;
                    });
                }
            }
        }
    }
}
