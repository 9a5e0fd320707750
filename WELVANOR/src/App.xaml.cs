/*
 * Sets up the Xamarin.Forms application: the constructor registers two dependency modules into one
 * shared static LightInject container, loads language resources, applies the saved theme and shows
 * the main page. The sleep and resume overrides pause and restart connection managers, timers and
 * event subscriptions, but only while a user is logged in.
 */
using WELVANOR.Helpers;
using WELVANOR.Main;
using WELVANOR.Services;
using WELVANOR.ViewModels;
using WELVANOR.Core._DIModule;
using WELVANOR._DIModule;
using LightInject;
using Xamarin.Forms;

namespace WELVANOR
{
    public partial class App : Application
    {
        /// <summary>
        /// Static, so all code resolves services from this one container.
        /// </summary>
        public static IServiceContainer Services = new ServiceContainer();

        public App()
        {
            // Registration comes before InitializeComponent and theme setup, so anything they
            // resolve is already registered.
            Services.RegisterFrom<CoreDIModule>();
            Services.RegisterFrom<IPNMDIModule>();
            LanguageViewModel.LoadLanguageResources();
            InitializeComponent();
            RA.TM.ChangeTheme(Settings.ThemeOption);
            RA.TM.DeviceRequestedThemeChanged();
            MainPage = new AppMainPage();
        }

        protected override void OnStart()
        {
            var appCenterHelper = new AppCenterHelper();
            appCenterHelper.Start();
        }

        protected override void OnSleep()
        {
            // With no logged-in user there is nothing to pause.
            if (!Settings.IsUserLoggedIn)
            {
                return;
            }

            RA.L.AsteriskConnectionManager.HandleOnSleep();
            RA.L.CommunicatorConnectionManager.HandleOnSleep();
            RA.L.LoggedInContact?.CalendarTimer?.Stop();
            RA.L.ContactsViewModel.StopCalendarsTimerTick();
            RA.L.InternetConnection.HandleOnSleep();
            RA.A.UnsubscribeFromEvents();
        }

        protected override void OnResume()
        {
            if (!Settings.IsUserLoggedIn) 
            {
                return;
            }

            // Resume mirrors OnSleep in reverse: events are subscribed again first.
            RA.A.SubscribeToEvents();
            RA.L.InternetConnection.HandleOnResume();
            RA.TM.Init();

            var connectionStatus = RA.L.AsteriskConnectionManager.State;
            // Reconnects start only when the socket is Offline or ForceClosed; these async calls
            // are not awaited, so OnResume carries on at once.
            if (connectionStatus == SocketConnectionState.Offline || connectionStatus == SocketConnectionState.ForceClosed)
            {
                RA.L.AsteriskConnectionManager.TryKeepConnectionAsync();
                RA.L.CommunicatorConnectionManager.TryKeepConnectionAsync();
                RA.L.TransfercallHandler.ResetTransfercallOnResume();
            }

            // Runs for every logged-in resume, whether or not a reconnect was started.
            RA.L.AsteriskConnectionManager.HandleOnResume();
            RA.L.CommunicatorConnectionManager.HandleOnResume();
        }
    }
}
