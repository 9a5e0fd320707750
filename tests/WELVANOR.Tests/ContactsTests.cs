/*
 * Drives the running app through an AppSession to check the Contacts tab and the pages it leads
 * to. The tests cover grouped rows with live state, word search and its options, the shown phone
 * state, the contact detail page, the call, SMS and mail actions, favorites kept across a restart,
 * the user's own picture, and the employee-state text converter. Each test opens its own session
 * and logs in. It then acts through text commands sent to session.Do and checks the text from
 * session.Screen, or reads view-model state through session.Run. Server data is read or changed
 * only under a lock on session.Server.State.Sync.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using WELVANOR.Converters;
using WELVANOR.Helpers;
using WELVANOR.Host;
using WELVANOR.Models;
using WELVANOR.Resx;
using WELVANOR.Templates;
using WELVANOR.ViewModels;
using Xunit;

namespace WELVANOR.Tests
{
    public class ContactsTests
    {
        /// <summary>
        /// Builds one list row in the screen's pipe layout, a name cell then a text cell, so a test
        /// can match a name and its state together; for example Row("X", "Busy") gives "| X | Busy
        /// |".
        /// </summary>
        static string Row(string name, string text) => $"| {name} | {text} |";

        /// <summary>The names of the list rows on the screen, in order.</summary>
        static string[] Names(string screen) => screen.Split('\n')
            .Where(l => System.Text.RegularExpressions.Regex.IsMatch(l, @"^\s+\d+\) "))
            .Select(l => l.Split(" | ")[1].Trim()).ToArray();

        /// <summary>
        /// Sends the answer only after HostApp.Dialogs holds at least one dialog, so the answer is
        /// never sent while no dialog is open yet. The list is read under its own lock, as the
        /// other helpers do.
        /// </summary>
        static void Answer(AppSession session, string choice)
        {
            session.WaitUntil(() => { lock (HostApp.Dialogs) return HostApp.Dialogs.Count > 0; });
            session.Do($"answer {choice}");
        }

        [Fact]
        public void ContactsTab_GroupsTheContactsByDepartmentWithTheirState()
        {
            using var session = new AppSession();
            session.LogIn();

            var screen = session.Screen;
            Assert.Contains("-- Head Office - Support --", screen);
            Assert.Contains(Row("Carl Christensen", AppResources.Busy), screen);
            // A do-not-disturb row carries an icon before the row text, so the prefix is part of
            // the match.
            Assert.Contains("[icon f056] " + Row("Erik Eriksen", AppResources.DoNotDisturb), screen);
            Assert.Contains($"-- {AppResources.SpeedDial} --", screen);
            Assert.Contains($"-- {AppResources.SpeedDial} (Suppliers) --", screen);
            Assert.Contains("-- Anna's contacts --", screen);
            Assert.Contains("Mette Moller", screen);
            // The logged-in user's own name must not appear as a row, while the user's personal
            // group heading is present.
            Assert.DoesNotContain("Anna Andersen", screen);
            var names = Names(screen);
            // Names holds only the numbered list rows, in screen order, so comparing indexes
            // checks the order of two contacts within their group.
            Assert.True(Array.IndexOf(names, "Carl Christensen") < Array.IndexOf(names, "Dorte Dahl"));
        }

        [Fact]
        public void Search_IntersectsTheWords_AndItsOptionsApply()
        {
            using var session = new AppSession();
            session.LogIn();

            // the Appearance setting shows the arrow; the arrow shows the options
            session.Run(() => RA.L.ContactsViewModel.IsSearchOptionArrowVisible = true);
            // Tapping the arrow opens the search options, which is why the Department option label
            // appears.
            session.Do("tap [icon e8a0]");
            Assert.Contains(AppResources.Department, session.Screen);
            // Name is switched off here, so a lower-case search still finds exactly one contact
            // through another field (see the trailing note); switching Email off as well then
            // leaves nothing to match.
            session.Do($"tap {AppResources.Name}");
            session.Do("type searchBar carl");
            Assert.Equal(new[] { "Carl Christensen" }, Names(session.Screen)); // by e-mail
            session.Do($"tap {AppResources.Email}");
            session.Do("type searchBar Carl");
            Assert.Empty(Names(session.Screen));
            // Both options are tapped again to switch them back on before the multi-word checks.
            session.Do($"tap {AppResources.Name}");
            session.Do($"tap {AppResources.Email}");

            // Each word filters on its own and the results are intersected, so adding a second
            // word can only narrow the list.
            session.Do("type searchBar support engineer");
            Assert.Equal(new[] { "Carl Christensen", "Erik Eriksen" }, Names(session.Screen));
            session.Do("type searchBar support chess");
            Assert.Equal(new[] { "Dorte Dahl" }, Names(session.Screen));
            // A word can match a number field as well as text; here an extension narrows the
            // matches for a job word to one contact.
            session.Do("type searchBar engineer 103");
            Assert.Equal(new[] { "Carl Christensen" }, Names(session.Screen));
            session.Do("type searchBar bo@demo");
            Assert.Equal(new[] { "Bo Berg" }, Names(session.Screen));
            session.Do("type searchBar bo");
            Assert.Contains("Gustav Holm", Names(session.Screen)); // fewer than three characters show all
        }

        [Fact]
        public void LiveState_ServerChangesReachTheRowWithoutAReload()
        {
            using var session = new AppSession();
            session.LogIn();
            Assert.Contains(Row("Bo Berg", AppResources.Online), session.Screen);

            // The server flag for extension 102 must reach the row through the live connection,
            // without a reload; WaitForScreen waits for the text to appear.
            session.Server.SetPhoneFlagAsync("102", "dnd", true).Wait();
            session.WaitForScreen("[icon f056] " + Row("Bo Berg", AppResources.DoNotDisturb));
            session.Server.SetPhoneFlagAsync("102", "dnd", false).Wait();
            // DND is cleared before pause is set, so the row shows pause alone rather than
            // whichever of two flags ranks higher.
            session.Server.SetPhoneFlagAsync("102", "pause", true).Wait();
            session.WaitForScreen(Row("Bo Berg", AppResources.Pause));
            session.Server.SetPhoneFlagAsync("102", "pause", false).Wait();
            session.WaitForScreen(Row("Bo Berg", AppResources.Online));

            session.Server.StartCallAsync("4522222222", "102", "Karen").Wait();
            session.WaitForScreen(Row("Bo Berg", AppResources.Speaking));

            // The employee state is set while the call started above was never ended, so the row
            // must show the employee state over Speaking.
            session.Server.SetEmployeeStateAsync(29030, (int)EmployeeState.Lunch, "Back at 1").Wait();
            session.WaitForScreen(Row("Bo Berg", AppResources.Lunch));
        }

        [Fact]
        public void ShownPhoneState_IsTheContactsMostTellingPhone()
        {
            using var session = new AppSession();
            session.LogIn();
            // Reads the Contact object from the view model through session.Run, so the value is
            // taken on the app's side.
            Contact Find(string name) => session.Run(() => RA.L.ContactsViewModel.Contacts.Collection.First(c => c.Name == name));

            // Erik's extension is in DND, his mobile online; Gustav's extension is offline, his mobile online
            Assert.Equal(MivonixemState.DND, Find("Erik Eriksen").PrioritizedMivonixemState);
            Assert.Equal(MivonixemState.Online, Find("Gustav Holm").PrioritizedMivonixemState);

            // A call to a number of the contact in DND shows Speaking over DND. Once the call ends
            // the row falls back to DND, then to Online after extension 105's DND is cleared,
            // which gives the ranking Speaking, DND, Online.
            var call = session.Server.StartCallAsync("4522222222", "4544556677").Result;
            session.WaitForScreen(Row("Erik Eriksen", AppResources.Speaking));
            session.Server.EndCallAsync(call.ID).Wait();
            session.WaitForScreen(Row("Erik Eriksen", AppResources.DoNotDisturb));
            session.Server.SetPhoneFlagAsync("105", "dnd", false).Wait();
            session.WaitForScreen(Row("Erik Eriksen", AppResources.Online));
        }

        [Fact]
        public void ContactDetail_ShowsHeaderPhonesAndCalendar_OrTheNoCalendarsText()
        {
            using var session = new AppSession();
            var now = DateTime.Now;
            // The extra phone and calendar event are added under State.Sync before LogIn, so the
            // first data load already contains them.
            lock (session.Server.State.Sync)
            {
                // An extra phone with PhoneType 4 and IsDDI true for employee 29031. The test
                // expects the Landline label and this number on this contact's detail, and no
                // Landline label on the next contact.
                session.Server.State.Phones.Add(new WELVANOR.Server.Phone { Extension = "103", Number = "4570000103", PhoneType = 4, EmployeeID = 29031, IsDDI = true });
                // The event's Email matches the contact's address shown on the detail, and its
                // times run from now to 30 minutes later.
                session.Server.State.CalendarEvents.Add(JsonNode.Parse($@"{{""ID"": 77, ""Title"": ""Support rota"", ""BodyText"": """", ""Email"": ""carl@demo.example"", ""EventStatus"": 2,
                    ""StartTime"": ""{now:yyyy-MM-ddTHH:mm:ss}"", ""EndTime"": ""{now.AddMinutes(30):yyyy-MM-ddTHH:mm:ss}""}}"));
            }
            session.LogIn();

            session.Do("select Carl Christensen");
            session.WaitForScreen("Support rota");
            var screen = session.Screen;
            Assert.Contains("==== Carl Christensen (ContactDetailPage)", screen);
            foreach (var text in new[] { "Support engineer", AppResources.Busy, "Customer visit", "103", "4533445566", "carl@demo.example", AppResources.Landline, "4570000103" })
                Assert.Contains(text, screen);
            Assert.DoesNotContain(AppResources.NoAvailableCalendars, screen);
            // Screen text cannot show which template drew a row, so the elements are checked for
            // one whose parent is a TodayCalendarTemplate.
            Assert.True(session.Run(() => WELVANOR.Host.Screen.Items().Any(i => i.Element.Parent is TodayCalendarTemplate)));

            session.Do("back");
            session.Do("select Dorte Dahl");
            // A contact with no calendar events shows the no-calendars text instead of an event.
            session.WaitForScreen(AppResources.NoAvailableCalendars);
            Assert.DoesNotContain(AppResources.Landline, session.Screen);
        }

        [Fact]
        public void ContactRows_CallSmsAndEmail_GoToTheDevice()
        {
            using var session = new AppSession();
            session.LogIn();
            session.Do("select Carl Christensen");
            // This first Take drops whatever the device was told earlier, so the second Take holds
            // only what the three taps below produced.
            HostApp.Device.Take();

            session.Do("tap [icon f095]");
            session.Do("tap [icon f27a]");
            session.Do("tap [icon f0e0]");
            var told = HostApp.Device.Take();
            Assert.Contains("dialing 103", told);
            // The call goes to the extension, while the SMS goes to the full number with "+" and
            // Settings.CountryCallingCode in front of it.
            Assert.Contains($"open sms:+{Settings.CountryCallingCode}4533445566", told);
            Assert.Contains("open mailto:carl@demo.example", told);
        }

        [Fact]
        public void Favorites_HeadTheListAndAreKeptAfterARestart()
        {
            using var session = new AppSession();
            session.LogIn();

            // Favorites mode shows its switch as on; rows selected in this mode are marked, and
            // the icon tap ends the mode.
            session.Do("tap Favorites");
            Assert.Contains("[switch  on]", session.Screen);
            session.Do("select Frida Frost");
            session.Do("select Carl Christensen");
            session.Do("tap [icon e802]");
            // The two picked contacts and one that was already a favorite take the first three
            // places, in this asserted order.
            Assert.Equal(new[] { "Carl Christensen", "Frida Frost", "Mette Moller" }, Names(session.Screen).Take(3));
            // The first numbered row must follow the Favorites heading at once; carriage returns
            // are stripped so the check holds with either line ending.
            Assert.Contains($"-- {AppResources.Favorites} --\n  1) ", session.Screen.Replace("\r", ""));

            // After the restart the test waits for both data loads, so the favorites shown must
            // come from what was stored before the restart.
            session.Restart();
            session.WaitUntil(() => RA.A.IsDataLoadCompleted && RA.L.ContactsViewModel.IsDataLoadCompleted);
            Assert.Equal(new[] { "Carl Christensen", "Frida Frost", "Mette Moller" }, Names(session.Screen).Take(3));

            session.Do("tap Favorites");
            // The switch is turned off directly on the element; saving then removes the Favorites
            // group heading.
            session.Run(() => WELVANOR.Host.Screen.Items().Select(i => i.Element).OfType<Xamarin.Forms.Switch>().First().IsToggled = false);
            session.Do("tap [icon e802]");
            Assert.DoesNotContain($"-- {AppResources.Favorites} --", session.Screen);
        }

        [Fact]
        public void Favorites_TheSameRowTappedTwiceIsUnmarked()
        {
            using var session = new AppSession();
            session.LogIn();

            session.Do("tap Favorites");
            session.Do("select Taxi Central");
            // A marked favorite row ends with the star icon cell; selecting the same row again
            // removes it.
            Assert.Contains("Taxi Central | [icon f005]", session.Screen);
            session.Do("select Taxi Central");
            Assert.DoesNotContain("Taxi Central | [icon f005]", session.Screen);
        }

        [Fact]
        public void OwnPicture_TakeUploadsIt_DeleteRestoresTheDefault()
        {
            using var session = new AppSession();
            session.LogIn();
            // Fixed image bytes are written to the temp folder; the photo command is given this
            // path before each picture action.
            var photo = Path.Combine(Path.GetTempPath(), "welvanor-photo.png");
            var bytes = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg==");
            File.WriteAllBytes(photo, bytes);
            // Reads employee 29029's stored picture under the server lock; it changes as the Me
            // tab's actions run.
            string Picture() { lock (session.Server.State.Sync) return session.Server.State.FindEmployee(29029).Picture; }

            session.Do($"tab {AppResources.Me}");
            session.Do($"photo {photo}");
            session.Do("tap employeeImage");
            Answer(session, AppResources.TakePhoto);
            // The upload is done once the server holds the file's bytes as Base64.
            session.WaitUntil(() => Picture() == Convert.ToBase64String(bytes));
            Assert.Contains("[image picture]", session.Screen);

            session.Do("tap employeeImage");
            // Deleting asks for confirmation; after Yes the server's picture becomes empty and the
            // logged-in contact's ImageUri reports the default.
            Answer(session, AppResources.DeletePhoto);
            Answer(session, AppResources.Yes);
            session.WaitUntil(() => Picture() == "");
            session.WaitUntil(() => RA.L.LoggedInContact.ImageUri.IsDefault);

            // the drawer's header picks one
            session.Do("menu");
            session.Do($"photo {photo}");
            session.Do("tap employeeImage");
            Answer(session, AppResources.PickPhoto);
            session.WaitUntil(() => Picture() != "");
        }

        [Fact]
        public void EmployeeStateText_ConvertBackIsTheExactInverse()
        {
            var converter = new EmployeeStateTextConverter();
            // For every EmployeeState, the enum and its int? form must convert to the same text,
            // and ConvertBack of that text must give the state back.
            foreach (EmployeeState state in Enum.GetValues(typeof(EmployeeState)))
            {
                var text = (string)converter.Convert(state, typeof(string), null, null);
                Assert.Equal(text, converter.Convert((int?)(int)state, typeof(string), null, null));
                Assert.Equal(state, converter.ConvertBack(text, typeof(EmployeeState), null, null));
            }
            // The state choices must be distinct, or ConvertBack could not tell them apart, and
            // none may map back to Unknown.
            var sheet = EmployeeStateCollection.GetEmployeeStatesAsStringsWithSpecify();
            Assert.Equal(sheet.Length, sheet.Distinct().Count());
            Assert.DoesNotContain(sheet, s => (EmployeeState)converter.ConvertBack(s, typeof(EmployeeState), null, null) == EmployeeState.Unknown);
            // Cancel is not a state, so ConvertBack returns Unknown for it, which no sheet entry
            // does.
            Assert.Equal(EmployeeState.Unknown, converter.ConvertBack(AppResources.Cancel, typeof(EmployeeState), null, null));
        }
    }
}
