/*
 * Checks logging in and the two socket connections the app keeps, reported by the Asterisk and
 * Communicator connection managers. The cases are a login that fills the tabs and drawer, refused
 * logins, the initial data load, a restart with the stored login, logging out, losing the network
 * or the server, a changed host, a socket that opens but never answers, and the About and
 * log-preference pages. Each test runs its own AppSession against session.Server, whose subscriber
 * counts per socket kind show where the app is connected. OtherServer starts a second server, so a
 * host change shows up as subscribers moving to it.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using WELVANOR.Helpers;
using WELVANOR.Host;
using WELVANOR.Resx;
using WELVANOR.Server;
using WELVANOR.Services;
using WELVANOR.Views;
using Xamarin.Forms;
using Xunit;

namespace WELVANOR.Tests
{
    public class LoginTests
    {
        /// <summary>
        /// True when the top of the modal stack is a LoginPage; an empty stack counts as not shown,
        /// since LastOrDefault then gives null.
        /// </summary>
        static bool LoginShown() => HostApp.Navigation.ModalStack.LastOrDefault() is LoginPage;

        /// <summary>
        /// Both managers must report Online; one socket up is not enough.
        /// </summary>
        static bool Connected() =>
            RA.L.AsteriskConnectionManager.State == SocketConnectionState.Online && RA.L.CommunicatorConnectionManager.State == SocketConnectionState.Online;

        [Fact]
        public void LogIn_ClosesTheLoginPageFillsTheTabsAndTheDrawer()
        {
            using var session = new AppSession();
            session.LogIn();

            Assert.False(session.Run(LoginShown));
            // The tab line lists all four tabs in order, with the selected Contacts tab in
            // brackets.
            Assert.Contains($"tabs: [{AppResources.Contacts}]  {AppResources.Me}  {AppResources.Queues}  {AppResources.Dialer}", session.Screen);
            session.Do("menu");
            var drawer = session.Screen;
            Assert.Contains(AppResources.States, drawer);
            Assert.Contains(AppResources.Voicemail, drawer);
            Assert.Contains($"[button {AppResources.Logout}]", drawer);
        }

        [Fact]
        public void LogIn_RefusesAWrongPasswordAndAUserWithoutAccess()
        {
            // A wrong password is refused with InvalidUser, without reaching the access check.
            using var session = new AppSession();
            session.Do("type usernameEntry anna");
            session.Do("type passwordEntry wrong");
            session.Do("tap loginButton");
            session.WaitForScreen(AppResources.InvalidUser);

            // These credentials are valid but the user has no access to the app, so the page stays
            // open and no login is stored.
            session.Do("type usernameEntry carl");
            session.Do("type passwordEntry carl123");
            session.Do("tap loginButton");
            session.WaitForScreen(AppResources.DeniedAccessToApp);
            Assert.True(session.Run(LoginShown));
            Assert.False(Settings.IsUserLoggedIn);
        }

        [Fact]
        public void InitialData_LoadsContactsQueuesAndConnectsBothSockets()
        {
            using var session = new AppSession();
            session.LogIn();

            session.WaitUntil(Connected);
            Assert.False(session.Run(() => RA.A.IsAsteriskInitializing));
            // Each socket kind must hold exactly one subscriber once connected.
            Assert.Equal(1, session.Server.AsteriskSubscribers);
            Assert.Equal(1, session.Server.CommunicatorSubscribers);
            Assert.Equal("Demo Company ApS", Settings.CompanyName);
            var contacts = session.Screen;
            Assert.Contains("-- Head Office - Sales --", contacts);
            Assert.Contains("Bo Berg", contacts);
            Assert.Contains("IT Helpdesk", contacts);
            Assert.Contains("-- Partners --", contacts);
            Assert.Equal("Anna Andersen", session.Run(() => RA.L.LoggedInContact.Name));
            Assert.NotNull(session.Run(() => RA.L.LoggedInContact.ImageUri));

            session.Do($"tab {AppResources.Queues}");
            var queues = session.Screen;
            Assert.Contains("Sales", queues);
            Assert.Contains("Support", queues);
        }

        [Fact]
        public void Restart_GoesStraightToTheTabsWithTheStoredLogin()
        {
            using var session = new AppSession();
            session.LogIn();
            // The restart keeps the stored login, so the test waits for data and both sockets and
            // then expects no login page at all.
            session.Restart();

            session.WaitUntil(() => RA.A.IsDataLoadCompleted && Connected());
            Assert.False(session.Run(LoginShown));
            Assert.Contains("Bo Berg", session.Screen);
        }

        [Fact]
        public void LogOut_ShowsTheLoginPageAndClosesBothSockets()
        {
            using var session = new AppSession();
            session.LogIn();
            session.WaitUntil(Connected);

            session.Do("menu");
            session.Do($"tap {AppResources.Logout}");
            // Logging out asks for confirmation first.
            session.Do($"answer {AppResources.Yes}");

            session.WaitUntil(LoginShown);
            // Both sockets closing shows as the server's subscriber counts falling to zero.
            session.WaitUntil(() => session.Server.AsteriskSubscribers == 0 && session.Server.CommunicatorSubscribers == 0);
            Assert.False(Settings.IsUserLoggedIn);
        }

        [Fact]
        public void NetworkOffThenOn_RequestsAnswerNoInternetAndTheConnectionsComeBack()
        {
            using var session = new AppSession();
            // With the network off, the login request is answered with NoInternetConnection, which
            // must be dismissed before logging in again.
            session.Do("network off");
            session.Do("type usernameEntry anna");
            session.Do("type passwordEntry anna123");
            session.Do("tap loginButton");
            session.WaitForScreen(AppResources.NoInternetConnection);
            session.Do($"answer {AppResources.Ok}");

            session.Do("network on");
            session.LogIn();
            session.WaitUntil(Connected);

            // Sleeping and restarting the server while offline must leave the Asterisk socket
            // Offline. Resuming with the network back must restore both sockets with exactly one
            // subscriber each.
            session.Do("network off");
            session.Do("sleep");
            session.RestartServer();
            session.WaitUntil(() => RA.L.AsteriskConnectionManager.State == SocketConnectionState.Offline);
            session.Do("resume");
            session.Do("network on");
            session.WaitUntil(() => Connected() && session.Server.AsteriskSubscribers == 1 && session.Server.CommunicatorSubscribers == 1);
        }

        [Fact]
        public void DroppedSocket_Reconnects_AndAFrameForAnUnknownFunctionIsIgnored()
        {
            using var session = new AppSession();
            session.LogIn();
            session.WaitUntil(Connected);

            // A server restart drops both sockets; each must come back with one subscriber.
            session.RestartServer();
            session.WaitUntil(() => session.Server.AsteriskSubscribers == 1 && session.Server.CommunicatorSubscribers == 1);

            // A frame naming a function the app does not know must be dropped. The state change
            // sent after it shows the socket still handles frames, and HostApp.Errors must stay
            // empty.
            session.Server.Sockets.PublishAsync(SocketKind.Communicator, 45, "NoSuchFunction", new JsonArray(1, 2)).Wait();
            session.Server.SetEmployeeStateAsync(29030, 8, "Lunch").Wait();
            session.WaitForScreen($"Bo Berg | {AppResources.Lunch}");
            Assert.Empty(HostApp.Errors);
        }

        [Fact]
        public void CustomEndpoint_IsUsedByTheNextRequests_AndItsRefreshResetsBothConnections()
        {
            using var session = new AppSession();
            using var other = new OtherServer();

            session.Do("type usernameEntry endpointpref");
            session.Do("tap Change connection preferences");
            // Typing a host fills the REST API entry with the URL built from it.
            session.Do($"type hostEntry {other.Server.Host}");
            Assert.Contains($"[entry restapiEntry: http://{other.Server.Host}/api/v1/CommunicatorMobileService/rest/]", session.Screen);
            session.Do("tap [icon e802]");
            session.Do($"answer {AppResources.Yes}");
            // After saving and confirming, the host is stored as Settings.DefaultHostConnection.
            Assert.Equal(other.Server.Host, Settings.DefaultHostConnection);

            session.LogIn();
            // After login both sockets go to the other server and none to the default one.
            session.WaitUntil(() => other.Server.AsteriskSubscribers == 1 && other.Server.CommunicatorSubscribers == 1);
            Assert.Equal(0, session.Server.AsteriskSubscribers);

            session.Do("menu");
            session.Do($"tap {AppResources.Settings}");
            session.Do($"tap {AppResources.Endpoints}");
            // The refresh on the Endpoints page, once confirmed, must reconnect both sockets to
            // the same other host.
            session.Do("tap [icon f021]");
            session.Do($"answer {AppResources.Yes}");
            session.WaitUntil(() => Connected() && other.Server.AsteriskSubscribers == 1);
        }

        [Fact]
        public void SocketOpenThatNeverEnds_IsGivenUpAndRetried()
        {
            using var session = new AppSession();
            // This listener accepts TCP connections but never writes anything, so a WebSocket
            // handshake made to it cannot finish.
            var silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            var accepted = new List<Socket>();
            System.Threading.Tasks.Task.Run(async () =>
            {
                // Accepted sockets are kept in the list and never closed, so the client waits
                // instead of seeing the connection drop.
                while (true) { var s = await silent.AcceptSocketAsync(); lock (accepted) accepted.Add(s); }
            });
            // Only the Asterisk socket URL is pointed at the silent listener.
            session.Run(() => Endpoint.Instance.WsAsteriskUrl = $"ws://{silent.LocalEndpoint}/api/v1/AsteriskMobileService/SocketCallback");

            session.Do("type usernameEntry anna");
            session.Do("type passwordEntry anna123");
            session.Do("tap loginButton");
            // A second accepted connection shows the app gave up the first open and tried again;
            // the wait is given a longer limit of 30.
            session.WaitUntil(() => { lock (accepted) return accepted.Count >= 2; }, 30);
            silent.Stop();
        }

        [Fact]
        public void ConnectionsMadeBeforeLogin_SubscribeWithTheUsersCompany()
        {
            using var session = new AppSession();
            // Visiting About before login may open the connections early; after login they must
            // still deliver this user's company's state changes.
            session.Do("type usernameEntry aboutpage");
            session.Do("tap About");
            session.Do("back");

            session.LogIn();
            session.WaitForScreen($"Erik Eriksen | {AppResources.DoNotDisturb}");
            session.Server.SetEmployeeStateAsync(29030, 8, "Lunch").Wait();
            session.WaitForScreen($"Bo Berg | {AppResources.Lunch}");
        }

        [Fact]
        public void HostChangedOnTheLoginPage_ContactsComeFromTheNewHost()
        {
            using var session = new AppSession();
            using var other = new OtherServer();
            // The other server alone gives employee 29030 a different name, so seeing that name
            // proves the contacts came from the new host.
            lock (other.Server.State.Sync) other.Server.State.FindEmployee(29030).Name = "Bo Nyhost";

            session.Do("type usernameEntry endpointpref");
            session.Do("tap Change connection preferences");
            session.Do($"type hostEntry {other.Server.Host}");
            session.Do("tap [icon e802]");
            session.Do($"answer {AppResources.Yes}");

            session.LogIn();
            session.WaitForScreen("Bo Nyhost");
        }

        /// <summary>
        /// Starts a second server for one test and shuts it down when the using block ends.
        /// </summary>
        sealed class OtherServer : System.IDisposable
        {
            /// <summary>
            /// StartAsync is waited on with Result because a property initializer cannot await.
            /// </summary>
            public StandInServer Server { get; } = StandInServer.StartAsync().Result;
            public void Dispose() => Server.DisposeAsync().AsTask().Wait();
        }

        [Fact]
        public void About_ShowsTheAppNameVersionAndBothConnectionStates()
        {
            using var session = new AppSession();
            session.Do("type usernameEntry aboutpage");
            session.Do("tap About");
            var before = session.Screen;
            // The expected version text is fixed here and must follow the app's version.
            Assert.Contains($"{RA.CP.AppName} - v.0.3.5", before);
            // Before login both connection states read Offline: exactly two lines consist of that
            // word alone.
            Assert.Equal(2, before.Split('\n').Count(l => l.Trim() == AppResources.Offline));
            session.Do("back");

            session.LogIn();
            session.WaitUntil(Connected);
            session.Do("menu");
            session.Do($"tap {AppResources.About}");
            Assert.Equal(2, session.Screen.Split('\n').Count(l => l.Trim() == AppResources.Online));
        }

        [Fact]
        public void LogPreferences_SetTheirSettingsAndTheLoggerFollows()
        {
            using var session = new AppSession();
            session.Do("type usernameEntry logpref");
            session.Do("tap Open log preferences");
            // Turning on the log switch and the REST API option sets both settings at once, before
            // any login.
            session.Do("tap enableLogSwitch");
            session.Do("tap REST API");
            Assert.True(Settings.IsLogEnabled);
            Assert.True(Settings.IsRESTApiLogEnabled);
            session.Do("back");

            session.LogIn();
            // The login's requests must then be written to the log file in the app data folder.
            var log = File.ReadAllText(Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, TextHelper.LogFileName));
            Assert.Contains("[DataRequest]", log);
            Assert.Contains("user", log);
        }
    }
}
