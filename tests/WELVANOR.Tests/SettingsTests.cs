/*
 * These tests drive the logged-in app through its settings pages. Each test builds an AppSession,
 * opens Settings from the drawer menu, issues text commands with Do, and checks the rendered
 * Screen text, the top page, or the values in Settings. Most tests then call Restart and wait for
 * IsDataLoadCompleted on RA.A. The checks after the restart show which choices were kept. Calls
 * that read app objects go through session.Run.
 */
using System;
using System.Linq;
using System.Net.Http;
using WELVANOR.Helpers;
using WELVANOR.Host;
using WELVANOR.Main;
using WELVANOR.Models;
using WELVANOR.Resx;
using WELVANOR.ViewModels;
using WELVANOR.Views;
using Xamarin.Forms;
using Xunit;

namespace WELVANOR.Tests
{
    public class SettingsTests
    {
        /// <summary>
        /// The tap command the tests use to step back. After it, the assertions expect the previous
        /// page to be on top again.
        /// </summary>
        const string Back = "tap [icon e802]";

        /// <summary>
        /// The row labels in the order the full-permission user sees them. The row test indexes
        /// this array with the same index as its page-type array, so the two arrays must stay in
        /// step.
        /// </summary>
        static string[] AllRows => new[]
        {
            AppResources.Appearance, AppResources.Theme, AppResources.Language, AppResources.Favorites, AppResources.HLR,
            AppResources.Advanced, AppResources.Endpoints, AppResources.CompanyPhonebook, AppResources.LogPreferences,
        };

        /// <summary>
        /// The default credentials are the ones the tests use for the user who sees every settings
        /// row. Callers own the returned session and dispose it.
        /// </summary>
        static AppSession LoggedIn(string user = "anna", string password = "anna123")
        {
            var session = new AppSession();
            session.LogIn(user, password);
            return session;
        }

        /// <summary>
        /// The final assertion makes every test fail early if the drawer entry does not land on
        /// SettingsPage.
        /// </summary>
        static void OpenSettings(AppSession session)
        {
            session.Do("menu");
            session.Do("select " + AppResources.Settings);
            Assert.IsType<SettingsPage>(Top(session));
        }

        /// <summary>
        /// Runs through session.Run, so the page lookup happens wherever Run executes work. The two
        /// out values are discarded.
        /// </summary>
        static Page Top(AppSession session) => session.Run(() => Screen.TopPage(out _, out _));

        /// <summary>
        /// Splits the rendered screen into trimmed lines, so that a row label can be matched as a
        /// whole line with Contains or EndsWith.
        /// </summary>
        static string[] Lines(AppSession session) => session.Screen.Split('\n').Select(l => l.Trim()).ToArray();

        /// <summary>
        /// Sends an empty-body POST to the test server's control path. EnsureSuccessStatusCode
        /// throws on a non-success reply, so a rejected control request fails the test right there.
        /// </summary>
        static void Post(AppSession session, string path)
        {
            using var http = new HttpClient();
            http.PostAsync(session.Server.BaseUrl + path, null).Result.EnsureSuccessStatusCode();
        }

        [Fact]
        public void Settings_FromTheDrawer_EachRowOpensItsPageAndBackReturns()
        {
            using var session = LoggedIn();
            OpenSettings(session);
            // Keeping only the lines that are row labels and comparing them with AllRows checks
            // that every row is present, in that order.
            Assert.Equal(AllRows, Lines(session).Where(AllRows.Contains).ToArray());

            var pages = new[] { typeof(AppearancePage), typeof(ThemePage), typeof(LanguagePage), typeof(FavoriteContactsPage), typeof(HLRPage),
                typeof(AdvancedSettingsPage), typeof(EndpointPage), typeof(CompanyPhonebookPage), typeof(LogPreferencesPage) };
            // pages[i] must be the page opened by AllRows[i]. After each row the test steps back
            // and checks that Settings is on top again before tapping the next row.
            for (var i = 0; i < pages.Length; i++)
            {
                // The HLR page is the "Caller ID" issue's.
                if (pages[i] == typeof(HLRPage))
                    continue;
                session.Do("tap " + AllRows[i]);
                Assert.IsType(pages[i], Top(session));
                session.Do(Back);
                Assert.IsType<SettingsPage>(Top(session));
            }

            // One more step back leaves Settings and returns to the drawer.
            session.Do(Back);
            Assert.IsType<SideDrawerPage>(Top(session));
        }

        [Fact]
        public void Settings_ShowOnlyTheRowsTheUsersPermissionsAllow()
        {
            using var session = LoggedIn("bo", "bo123");
            OpenSettings(session);
            // This user sees only these three rows, in this order. Every other row is filtered out
            // of the list.
            Assert.Equal(new[] { AppResources.Theme, AppResources.Language, AppResources.LogPreferences },
                Lines(session).Where(AllRows.Contains).ToArray());
        }

        [Fact]
        public void Appearance_SwitchesAreKeptAndTakeEffect()
        {
            using var session = LoggedIn();
            OpenSettings(session);
            session.Do("tap " + AppResources.Appearance);
            session.Do("tap " + AppResources.ShowSearchOptionInContacts);
            session.Do("tap " + AppResources.AutoHideDideDrawer);
            session.Do("tap " + AppResources.ShowWaitingInQueue);
            session.Do("tap " + AppResources.ShowMessageForLongPeriod);
            // Each tap flips one switch. The expected values show that search option and auto-hide
            // start off, waiting-in-queue starts on, and the long toast period is stored as 1.
            Assert.True(Settings.IsSearchOptionVisible && Settings.AutoHideSideDrawer && !Settings.ShowWaitingInQueue);
            Assert.Equal(1, Settings.ToastMessageAppearPeriod);

            // Back to the contacts tab: the drawer stays hidden and the search options' arrow shows.
            session.Do(Back);
            // The first step back leaves Appearance and the second leaves Settings, which lands on
            // the contacts tab.
            session.Do(Back);
            Assert.IsType<ContactsPage>(Top(session));
            Assert.Contains("[icon e8a0]", session.Screen);

            // Draining the device output first means the next Take holds only what the Show call
            // writes.
            HostApp.Device.Take();
            session.Run(() => RA.T.Show("saved"));
            // The "(long)" suffix in the toast line follows from the long-period switch tapped
            // above.
            Assert.Contains("toast: saved (long)", HostApp.Device.Take());

            // A caller joining a queue is counted but not listed as waiting.
            var sales = session.Run(() => RA.L.QueuesViewModel.QueueDictionary["600"]);
            // The join arrives in the app asynchronously, so the test waits for the count before
            // it checks visibility.
            Post(session, "control/queues/600/join?caller=4522222222&name=Bob");
            session.WaitUntil(() => sales.WaitingCallsCount == 1);
            Assert.False(session.Run(() => sales.WaitingInQueueVisibility));

            // Kept: after a restart the page shows the switches as they were left; toasts can go off.
            session.Restart();
            session.WaitUntil(() => RA.A.IsDataLoadCompleted);
            OpenSettings(session);
            session.Do("tap " + AppResources.Appearance);
            // Reading the view model shows that the restored values reach the page as well as
            // Settings.
            var page = (AppearancePage)Top(session);
            var model = (AppearanceViewModel)page.BindingContext;
            Assert.True(model.IsSearchOptionVisible && model.AutoHideSideDrawer && !model.ShowWaitingInqueueList && model.ShowToastMessageForLongPeriod);
            session.Do("tap " + AppResources.EnableToastMessage);
            // The first tap turns toasts off, so showing them was on before.
            Assert.False(Settings.ShowToastMessage);
            session.Run(() => RA.T.Show("quiet"));
            // Any line starting with "toast" would mean the message was still shown.
            Assert.DoesNotContain(HostApp.Device.Take(), line => line.StartsWith("toast"));
        }

        [Fact]
        public void Visibility_HiddenGroupsContactsAndQueuesLeaveTheTabsButAreFoundBySearch()
        {
            using var session = LoggedIn();
            OpenSettings(session);
            session.Do("tap " + AppResources.Appearance);
            // Each show/hide page toggles an entry when it is selected. The Back after each one
            // returns to Appearance.
            session.Do("tap " + AppResources.ShowOrHideGroups);
            session.Do("select Warehouse");
            session.Do(Back);
            session.Do("tap " + AppResources.ShowOrHideContacts);
            session.Do("select Bo Berg");
            session.Do(Back);
            session.Do("tap " + AppResources.ShowOrHideQueues);
            session.Do("select Sales");
            session.Do(Back);
            Assert.IsType<AppearancePage>(Top(session));

            // The lists are kept in Settings.
            Assert.Equal("[\"Warehouse\"]", Settings.InvisibleGroupsIdString);
            Assert.Equal("[\"29030\"]", Settings.InvisibleContactsIdString);
            Assert.Equal("[\"600\"]", Settings.InvisibleQueuesIdString);

            session.Restart();
            session.WaitUntil(() => RA.A.IsDataLoadCompleted);
            var contacts = session.Screen;
            Assert.DoesNotContain("Warehouse", contacts);
            // Frida Frost was not selected herself, yet she is expected to be missing from the
            // contacts tab as well.
            Assert.DoesNotContain("Frida Frost", contacts);
            Assert.DoesNotContain("Bo Berg", contacts);
            Assert.Contains("Dorte Dahl", contacts);
            // Typing in the search bar brings hidden entries back into the results, even though
            // the tab list leaves them out.
            session.Do("type searchBar Frida");
            Assert.Contains("Frida Frost", session.Screen);
            session.Do("type searchBar Bo Berg");
            Assert.Contains("Bo Berg", session.Screen);

            session.Do("tab " + AppResources.Queues);
            // Queues are rendered as table cells, so the pipes keep "Sales" from matching inside
            // other text.
            Assert.DoesNotContain("| Sales |", session.Screen);
            Assert.Contains("| Support |", session.Screen);
            session.Do("type searchBar Sales");
            Assert.Contains("| Sales |", session.Screen);
        }

        [Fact]
        public void Visibility_ShowingAgainTakesTheIdOutOfTheKeptList()
        {
            using var session = LoggedIn();
            OpenSettings(session);
            session.Do("tap " + AppResources.Appearance);
            session.Do("tap " + AppResources.ShowOrHideQueues);
            session.Do("select Sales");
            session.Do("select Support");
            // Selecting Sales a second time takes it out again, so only Support's id stays in the
            // kept list.
            session.Do("select Sales");
            session.Do(Back);
            Assert.Equal("[\"601\"]", Settings.InvisibleQueuesIdString);

            // Two steps back reach the contacts tab, and from there the queues tab can be opened.
            session.Do(Back);
            session.Do(Back);
            session.Do("tab " + AppResources.Queues);
            Assert.Contains("| Sales |", session.Screen);
            Assert.DoesNotContain("| Support |", session.Screen);
        }

        [Fact]
        public void Theme_AppliesAtOnceIsKeptAndRebuildsThePages()
        {
            using var session = LoggedIn();
            // Reads the theme color from the application resources, so it reflects what the app
            // applies, not the stored option.
            Color Background() => session.Run(() => (Color)Application.Current.Resources["BackgroundColor"]);
            Assert.Equal(Theme.Dark, Settings.ThemeOption);
            Assert.Equal(Color.Black, Background());
            var before = session.Run(() => Application.Current.MainPage);

            OpenSettings(session);
            session.Do("tap " + AppResources.Theme);
            session.Do($"type picker {AppResources.Light}");
            // The background changes as soon as the picker changes, before the test leaves the
            // page.
            Assert.Equal(Color.White, Background());

            session.Do(Back);
            var after = session.Run(() => Application.Current.MainPage);
            // Leaving the page replaces MainPage with a new instance. The old reference captured
            // before the change must differ.
            Assert.NotSame(before, after);
            Assert.Equal(Theme.Light, Settings.ThemeOption);
            Assert.IsType<ContactsPage>(Top(session));
            // The rebuilt pages open on the contacts tab; the bracketed label is the tab that is
            // selected.
            Assert.Contains($"tabs: [{AppResources.Contacts}]  {AppResources.Me}  {AppResources.Queues}  {AppResources.Dialer}", session.Screen);
            // The rebuilt contacts page must carry exactly one toolbar item.
            Assert.Equal(1, session.Run(() => ((AppMainPage)after).HomePage.ContactsPage.ToolbarItems.Count));

            session.Restart();
            session.WaitUntil(() => RA.A.IsDataLoadCompleted);
            Assert.Equal(Color.White, Background());
        }

        [Fact]
        public void Language_ChangesTheTextsOnBackAndIsKept()
        {
            using var session = LoggedIn();
            OpenSettings(session);
            session.Do("tap " + AppResources.Language);
            // The picker entry text is matched literally, including the double space.
            session.Do("type picker English  (Engelsk)");
            session.Do(Back);

            // The new culture is applied and stored when leaving the page. The English labels show
            // up on the tabs and in the drawer.
            Assert.Equal("en", Settings.LanguageCultureID);
            Assert.Contains("tabs: [Contacts]  Me  Queues  Dialer", session.Screen);
            session.Do("menu");
            // Drawer lines end with the item's label, so EndsWith matches the Settings entry in
            // its new language.
            Assert.Contains(Lines(session), l => l.EndsWith("| Settings"));

            session.Restart();
            session.WaitUntil(() => RA.A.IsDataLoadCompleted);
            Assert.Contains("tabs: [Contacts]", session.Screen);
        }

        [Fact]
        public void Language_FromTheLoginPage_ChangesTheLoginPageAndIsKept()
        {
            using var session = new AppSession();
            // This text is captured before the switch. AppResources is read again afterwards, and
            // it must then give a different label.
            var danish = $"[button {AppResources.Login} (disabled)]";
            Assert.Contains(danish, session.Screen);
            // This icon on the login page opens the same LanguagePage that Settings uses, as the
            // next assertion checks.
            session.Do("tap [icon f7a2]");
            Assert.IsType<LanguagePage>(Top(session));
            session.Do("type picker English  (Engelsk)");
            session.Do(Back);

            Assert.Equal("en", Settings.LanguageCultureID);
            var login = $"[button {AppResources.Login} (disabled)]";
            Assert.NotEqual(danish, login);
            Assert.IsType<LoginPage>(Top(session));
            Assert.Contains(login, session.Screen);

            session.Restart();
            Assert.IsType<LoginPage>(Top(session));
            Assert.Contains(login, session.Screen);
            // LogIn with no arguments uses the session's default credentials.
            session.LogIn();
            Assert.Contains("tabs: [Contacts]", session.Screen);
        }

        [Fact]
        public void Advanced_PhonesActivityEntryDetailOtherPhoneAndExtensionForTransfer()
        {
            using var session = LoggedIn();
            var activity = session.Run(() => RA.L.PhonesActivityViewModel);
            OpenSettings(session);
            session.Do("tap " + AppResources.Advanced);

            // Phones activity off: a call is not recorded.
            session.Do("tap " + AppResources.EnablePhoneActivityPage);
            // Both the stored setting and the live view model must turn off together.
            Assert.False(Settings.IsPhonesActivityEnabled || activity.IsPhonesActivityEnabled);
            var count = session.Run(() => activity.Collection.Count);
            Post(session, "control/calls/start?from=4522222222&to=102&name=Karen");
            var bo = session.Run(() => RA.L.ContactsViewModel.Contacts.FindMivonixem("102"));
            // Waiting until the phone for extension 102 has taken in a CallEvent shows that the
            // event arrived and was handled. The unchanged count then proves it was not recorded.
            session.WaitUntil(() => bo.PreviousAsteriskEvent is CallEvent);
            Assert.Equal(count, session.Run(() => activity.Collection.Count));

            // On again, with entry detail and other phone shown.
            session.Do("tap " + AppResources.EnablePhoneActivityPage);
            session.Do("tap " + AppResources.ShowPhoneActivityEntryDetail);
            session.Do("tap " + AppResources.ShowOtherPhoneInPhoneActivityEntry);
            Assert.True(Settings.IsPhonesActivityEnabled && activity.IsPhonesActivityEnabled);
            Assert.True(Settings.IsPhoneActivityEntryDetailVisible && Settings.IsPhoneActivityEntryOtherPhoneVisible);
            Post(session, "control/calls/start?from=4533333333&to=103&name=Lene");
            // Once the setting is back on, a new call adds at least one entry.
            session.WaitUntil(() => activity.Collection.Count > count);
            // Every entry in the list, not just the new one, must show both the detail and the
            // other phone.
            Assert.All(session.Run(() => activity.Collection.ToList()), e => Assert.True(e.IsDetailVisible && e.IsOtherPhoneVisible));

            // Extension for transfer; all four switches are kept.
            session.Do("tap " + AppResources.EnableExtensionForTransferCall);
            Assert.True(Settings.EnableExtensionForTransfercall);
            session.Restart();
            session.WaitUntil(() => RA.A.IsDataLoadCompleted);
            // The restored setting reaches the phones-activity view model straight after the data
            // load, without opening any page.
            Assert.True(session.Run(() => RA.L.PhonesActivityViewModel.IsPhonesActivityEnabled));
            OpenSettings(session);
            session.Do("tap " + AppResources.Advanced);
            var model = (AdvancedSettingsViewModel)Top(session).BindingContext;
            Assert.True(model.IsPhonesActivityEnabled && model.IsPhoneActivityEntryDetailVisible
                && model.IsPhoneActivityEntryOtherPhoneVisible && model.EnableExtensionForTransfercall);
        }
    }
}
