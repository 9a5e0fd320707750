/*
 * Shows the logged-in user's own contact details, loading them into the shared me-page view model
 * on appearing once contact and queue data is available.
 */
using WELVANOR.Helpers;
using WELVANOR.Models;
using WELVANOR.Resx;
using WELVANOR.Services;
using static WELVANOR.RA;
using System;
using System.Net.Http.Headers;
using System.Windows.Input;
using Xamarin.Forms;

namespace WELVANOR.ViewModels
{
    public class MeViewModel : ContactDetailViewModel
    {
        public ICommand OnAppearingCommand { get; set; }

        public MeViewModel() : base()
        {
            // Until data is initialised, each appearance runs Init at once if loading has already
            // finished, and also subscribes to the load message, which can run Init a second time;
            // calendar events are refreshed on every appearance.
            OnAppearingCommand = new Command(() =>
            {
                if (!IsDataInitialized)
                {
                    if (A.IsDataLoadCompleted)
                    {
                        Device.BeginInvokeOnMainThread(
                            async () =>
                            {

                                await RA.L.MePageViewModel.Init(RA.L.LoggedInContact);
                            });
                    }

                    MessagingCenter.Subscribe(subscriber: this, message: MessagingCenterHelper.ContactsAndQueuesLoadCompleted, callback: (AppInitializer sender) =>
                    {
                        RA.L.MePageViewModel.Init(RA.L.LoggedInContact);
                        MessagingCenter.Unsubscribe<AppInitializer>(subscriber: this, message: MessagingCenterHelper.ContactsAndQueuesLoadCompleted);

                    });
                }
                TryRefreshCalenderEvents();
            });
        }

    }
}
