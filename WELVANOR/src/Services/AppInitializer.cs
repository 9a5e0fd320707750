/*
 * Runs the startup sequence after login. It loads company data first, then contacts and queues in
 * parallel, and announces the load through MessagingCenter. Only then does it replace and start
 * the Asterisk and communicator connection managers. A one-shot subscription waits for the
 * AsteriskInitialized message before it starts connectivity monitoring, while SubscribeToEvents
 * keeps IsAsteriskInitializing true between the AsteriskInitializing and AsteriskInitialized
 * messages.
 */
using WELVANOR.Base;
using WELVANOR.Helpers;
using WELVANOR.Models;
using Xamarin.Forms;

namespace WELVANOR.Services
{
    public class AppInitializer : BaseNotifier
    {
        #region Fields

        private bool isasteriskinitializing;

        private readonly object asteriskInitializedOnceSubscriber = new object();

        #endregion Fields

        #region Properties

        /// <summary>
        /// Stays false unless SubscribeToEvents has been called; SetProperty raises change
        /// notification so bound views can follow it.
        /// </summary>
        public bool IsAsteriskInitializing
        {
            get { return isasteriskinitializing; }
            set { SetProperty(ref isasteriskinitializing, value); }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Being async void, this returns to its caller at the first await and gives it no task to
        /// await; the company request finishes before the contact and queue requests start.
        /// </summary>
        public async void StartRequestingDataAsync()
        {
            await new CompanyREST().Request();

            // Both requests start here and are awaited afterwards, so they run at the same time.
            var contactRequest = RA.L.ContactsViewModel.Contacts.RequestData();
            var queuesRequest = RA.L.QueuesViewModel.Queues.RequestAsync(HttpMethodType.Get);

            await contactRequest;
            await queuesRequest;


            MessagingCenter.Send(RA.A, MessagingCenterHelper.ContactsAndQueuesLoadCompleted);

            //Request from net is finished.
            RaiseDataLoadCompleted();
            // The sockets start only after all three requests have completed.
            StartConnectionManager();
        }

        private void StartConnectionManager()
        {
            LogHelper.I.Warn("DataHandler", $"Socket connectionManager has started.");
            // Managers built before login (the About page, an endpoint reset) subscribe with the
            // company of that moment, so the session starts on new ones.
            RA.L.AsteriskConnectionManager.Dispose();
            RA.L.AsteriskConnectionManager = null;
            RA.L.CommunicatorConnectionManager.Dispose();
            RA.L.CommunicatorConnectionManager = null;
            // Neither call is awaited, so both managers start keeping their connections while this
            // method goes on.
            RA.L.AsteriskConnectionManager.TryKeepConnectionAsync();
            RA.L.CommunicatorConnectionManager.TryKeepConnectionAsync();

            MessagingCenter.Send(RA.A, MessagingCenterHelper.AsteriskInitializing);
            AfterAsteriskIsInitialized();
        }

        private void AfterAsteriskIsInitialized()
        {
            // Uses a private object as the subscriber, not this, so the Unsubscribe below removes
            // only this one-shot handler and leaves the IsAsteriskInitializing handler from
            // SubscribeToEvents in place.
            MessagingCenter.Subscribe<AppInitializer>(asteriskInitializedOnceSubscriber, MessagingCenterHelper.AsteriskInitialized, (sen) =>
            {

                RA.L.InternetConnection.SubscribeToConnectivityChanged();
                MessagingCenter.Unsubscribe<AppInitializer>(asteriskInitializedOnceSubscriber, MessagingCenterHelper.AsteriskInitialized);
            });
        }

        public void SubscribeToEvents()
        {
            MessagingCenter.Subscribe<AppInitializer>(this, MessagingCenterHelper.AsteriskInitializing, (sen) =>
            {
                IsAsteriskInitializing = true;
            });

            MessagingCenter.Subscribe<AppInitializer>(this, MessagingCenterHelper.AsteriskInitialized, (sen) =>
            {
                IsAsteriskInitializing = false;
            });
        }
        public void UnsubscribeFromEvents()
        {
            MessagingCenter.Unsubscribe<AppInitializer>(this, MessagingCenterHelper.AsteriskInitializing);
            MessagingCenter.Unsubscribe<AppInitializer>(this, MessagingCenterHelper.AsteriskInitialized);
        }

        #endregion Methods
    }
}
