/*
 * Checks what the app shows at start before anyone logs in. The main page holds the contacts tab
 * as its first child, and LoginPage sits on top of it as the last modal. The login button stays
 * disabled until both the user name and the password have text. If the server cannot be reached, a
 * login attempt shows the failure text and enables the button again, and LoginPage remains on top.
 */
using System.Linq;
using WELVANOR.Host;
using WELVANOR.Main;
using WELVANOR.Resx;
using WELVANOR.Views;
using Xamarin.Forms;
using Xunit;

namespace WELVANOR.Tests
{
    public class StartTests
    {
        [Fact]
        public void Start_ShowsTheLoginPageOverTheContactsTab()
        {
            using var session = new AppSession();
            Assert.True(session.Run(() => Application.Current.MainPage is AppMainPage main
                && main.HomePage.Children.First() is NavigationPage tab && tab.CurrentPage is ContactsPage));
            Assert.True(session.Run(() => HostApp.Navigation.ModalStack.Last() is LoginPage));

            var screen = session.Screen;
            Assert.Contains("[entry usernameEntry: ]", screen);
            Assert.Contains("[entry passwordEntry: ]", screen);
            Assert.Contains("[image logo.png]", screen);
            Assert.Contains("[icon f7a2]", screen);
            Assert.Contains($"[button {AppResources.Login} (disabled)]", screen);

            session.Do("type usernameEntry anna");
            // A user name alone is not enough; the button only becomes enabled once the password
            // is also filled in.
            Assert.Contains($"[button {AppResources.Login} (disabled)]", session.Screen);
            session.Do("type passwordEntry secret");
            Assert.Contains($"[button {AppResources.Login}]", session.Screen);
        }

        [Fact]
        public void LogIn_WithNoServerToReach_ShowsTheFailureAndEnablesTheButtonAgain()
        {
            using var session = new AppSession();
            // Disposing the session's server before the login ensures the request cannot reach it.
            session.Server.DisposeAsync().AsTask().Wait();

            session.Do("type usernameEntry anna");
            session.Do("type passwordEntry anna123");
            session.Do("tap loginButton");

            session.WaitUntil(() => RA.L.LoginViewModel.FailureLoginVisibility);
            var failure = session.Run(() => RA.L.LoginViewModel.FailureLoginText);
            Assert.False(string.IsNullOrEmpty(failure));
            // The button's text without "(disabled)" shows that it can be tapped again after the
            // failure.
            session.WaitForScreen($"[button {AppResources.Login}]");
            Assert.Contains(failure, session.Screen);
            Assert.True(session.Run(() => HostApp.Navigation.ModalStack.Last() is LoginPage));
        }
    }
}
