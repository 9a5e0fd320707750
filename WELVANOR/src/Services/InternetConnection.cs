/*
 * Listens for network changes so the Asterisk and Communicator connection managers are asked to
 * keep their connections, and stops listening once the app has slept long enough. HandleOnSleep
 * and HandleOnResume share a flag and a cancellation source. A resume within the delay cancels the
 * pending unsubscribe, and a resume after it subscribes again. Two static helpers check current
 * network access, and one of them also alerts the user.
 */
using WELVANOR.Helpers;
using WELVANOR.Resx;
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace WELVANOR.Services
{
    public class InternetConnection
    {
        public bool IsSubscribedToConnectionChanged { get; private set; }


        public void SubscribeToConnectivityChanged()
        {
            // The flag keeps the handler from being attached twice, which would make it run twice
            // for each change.
            if (IsSubscribedToConnectionChanged)
                return;

            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;

            IsSubscribedToConnectionChanged = true;
            Log.Info($"  ==========================  Subscribe to internet ConnectivityChanged  ==========================  ");
        }

        public void UnsubscribeToConnectivityChanged()
        {
            if (!IsSubscribedToConnectionChanged)
                return;

            Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
            
            IsSubscribedToConnectionChanged = false;
            Log.Info($"  ==========================  Unsubscribe from internet ConnectivityChanged  ==========================  ");
        }

        private void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            // Runs for every connectivity change, whether access was gained or lost, and asks both
            // connection managers to keep their connections.
            RA.L.AsteriskConnectionManager.TryKeepConnectionAsync();
            RA.L.CommunicatorConnectionManager.TryKeepConnectionAsync();

            Log.Info($"  ==========================  Internet connection has changed  ==========================  ");
        }

        public LogHelper Log { get; set; } = LogHelper.CreateTagInstance("InternetConnection", LogTagType.General);


        private bool onSleep = false;
        private TimeSpan onSleepInterval = TimeSpan.FromSeconds(50);
        private CancellationTokenSource sleepCancellation = new CancellationTokenSource();

        public async void HandleOnSleep()
        {
            if (onSleep)
                return;

            try
            {
                Log.Info("HandleOnSleep()");

                // Waits 50 seconds before unsubscribing; if HandleOnResume cancels the token
                // first, the delay throws and the catch below leaves the subscription in place.
                await Task.Delay(onSleepInterval, sleepCancellation.Token);

                onSleep = true;
                UnsubscribeToConnectivityChanged();
            }
            catch (OperationCanceledException)
            {

            }
        }

        public void HandleOnResume()
        {
            Log.Info("HandleOnResume()");
            
            sleepCancellation.Cancel();
            // A cancelled source can't be reused, so a fresh one is made for the next
            // HandleOnSleep.
            sleepCancellation = new CancellationTokenSource();

            // Subscribes again only when the sleep delay had finished and unsubscribed; an early
            // resume has already cancelled that delay.
            if (onSleep)
            {
                onSleep = false;
                SubscribeToConnectivityChanged();
            }
        }

        public static async Task<bool> HasInternetConnection()
        {
            // Only full internet access passes; constrained, local or no access shows an alert on
            // the current main page and returns false once the alert is dismissed.
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                return true;

            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(AppResources.ConnectToInternetAndTryAgain, 
                                                                          AppResources.NoInternetConnection, 
                                                                          AppResources.Ok);
            return false;
        }

        public static bool IsInternetConnected
            => Connectivity.NetworkAccess == NetworkAccess.Internet;
    }
}
