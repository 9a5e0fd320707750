using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using WELVANOR.Host;
using WELVANOR.Resx;
using WELVANOR.ViewModels;
using WELVANOR.Views;
using Xunit;

namespace WELVANOR.Tests
{
    public class CallerIdTests
    {
        /// <summary>
        /// Polls until at least one dialog is open and returns the oldest one without closing it; a
        /// later "answer" command closes it. Both reads take the HostApp.Dialogs lock.
        /// </summary>
        static Dialog WaitForDialog(AppSession session)
        {
            session.WaitUntil(() => { lock (HostApp.Dialogs) return HostApp.Dialogs.Count > 0; });
            lock (HostApp.Dialogs) return HostApp.Dialogs[0];
        }

        /// <summary>What the device was told, gathered until the expected line comes.</summary>
        static List<string> WaitForDevice(AppSession session, string expected)
        {
            // Lines from every poll are kept in this list, so a line returned by an earlier Take
            // still counts when the expected line arrives later.
            var told = new List<string>();
            session.WaitUntil(() => { told.AddRange(HostApp.Device.Take()); return told.Contains(expected); });
            return told;
        }

        /// <summary>
        /// Yields null when the top page is not a T, which lets wait conditions poll for a page. It
        /// reads the screen directly, so it must run on the UI thread, either inside a WaitUntil
        /// condition or through Top.
        /// </summary>
        static T On<T>() where T : class => Screen.TopPage(out _, out _) as T;

        static T Top<T>(AppSession session) where T : class => session.Run(On<T>);

        /// <summary>
        /// Opens the page from the menu and returns its view model only after the initial load has
        /// finished and IsBusy is false, so the caller sees a filled collection.
        /// </summary>
        static OutgoingCallerIDViewModel OpenCallerIdPage(AppSession session)
        {
            session.Do("menu");
            session.Do($"select {AppResources.OutgoingCallerID}");
            session.WaitUntil(() => On<OutgoingCallerIDPage>()?.BindingContext is OutgoingCallerIDViewModel vm && vm.IsInitialized && !vm.IsBusy);
            return (OutgoingCallerIDViewModel)Top<OutgoingCallerIDPage>(session).BindingContext;
        }

        static string CallerIdOf(AppSession session, string mobile)
        {
            // The lock is the server state's own Sync object, so the read cannot interleave with a
            // request the server is handling.
            lock (session.Server.State.Sync) return session.Server.State.OutGoingCallerIds[mobile];
        }

        static JsonObject[] Schedules(AppSession session)
        {
            // Each object is deep-cloned inside the lock, so later server changes cannot alter the
            // returned array. Non-object nodes are skipped.
            lock (session.Server.State.Sync) return session.Server.State.MobileSchedules.OfType<JsonObject>().Select(x => (JsonObject)x.DeepClone()).ToArray();
        }

        static JsonObject Hlr(AppSession session, int id)
        {
            // First throws when no row has this ID, so a missing HLR row fails the test here.
            lock (session.Server.State.Sync) return (JsonObject)session.Server.State.HLR.OfType<JsonObject>().First(x => (int)x["ID"] == id).DeepClone();
        }

        [Fact]
        public void OutgoingCallerId_ListsTheIdsWithTheCurrentOn_SwitchingAnotherSetsIt_TheActiveOneStaysOn()
        {
            using var session = new AppSession();
            session.LogIn();
            var vm = OpenCallerIdPage(session);

            var screen = session.Screen;
            // In the seed, the first mobile's current caller ID is Main number, so only that row's
            // switch is on.
            Assert.Contains($"{AppResources.MyMobileNumber} | +45 4512345678 | [switch  off]", screen);
            Assert.Contains("Main number | +45 4570000000 | [switch  on]", screen);
            Assert.Contains("Sales queue | +45 4570000600 | [switch  off]", screen);
            Assert.Contains($"{AppResources.Hidden} | {AppResources.YourNumberIsHidden} | [switch  off]", screen);

            // Drains earlier device output so the toast check below sees only this switch.
            HostApp.Device.Take();
            Assert.Equal("switched on", session.Do("tap Sales queue"));
            // The switch returns at once but the server update is asynchronous. The server is read
            // only after the view model stops being busy.
            session.WaitUntil(() => !vm.IsBusy);
            Assert.Equal("4570000600", CallerIdOf(session, "4512345678"));
            Assert.Contains($"toast: {AppResources.OutgoingCallerIDChangedTo}: 4570000600.", HostApp.Device.Take());
            screen = session.Screen;
            Assert.Contains("Main number | +45 4570000000 | [switch  off]", screen);
            Assert.Contains("Sales queue | +45 4570000600 | [switch  on]", screen);

            session.Do("tap Sales queue");
            // Tapping the ID that is already on does not switch it off. It shows this message, and
            // the ID stays on both on screen and on the server.
            Assert.Equal(AppResources.ChooseDifferentIDMessage, WaitForDialog(session).Message);
            session.Do($"answer {AppResources.Ok}");
            session.WaitUntil(() => !vm.IsBusy);
            Assert.Contains("Sales queue | +45 4570000600 | [switch  on]", session.Screen);
            Assert.Equal("4570000600", CallerIdOf(session, "4512345678"));

            // Two mobiles: the header picks the other one, whose own number is its caller ID.
            session.Do("tap 4512345678");
            // The header offers both of the user's mobiles, formatted with +45, plus Cancel.
            Assert.Equal(new[] { "+45 4512345678", "+45 4512345679", AppResources.Cancel }, WaitForDialog(session).Choices);
            session.Do("answer +45 4512345679");
            // After the other mobile is chosen, its own number becomes the selected caller ID and
            // Sales queue goes off.
            session.WaitUntil(() => !vm.IsBusy && vm.SelectedOutgoingCallerID?.Number == "4512345679");
            screen = session.Screen;
            Assert.Contains($"{AppResources.MyMobileNumber} | +45 4512345679 | [switch  on]", screen);
            Assert.Contains("Sales queue | +45 4570000600 | [switch  off]", screen);
        }

        [Fact]
        public void CallerIdList_OwnNumbersThenOfferedThenCompanyThenHidden_AndTheMobileWhenTheServerHasNoCurrentId()
        {
            using var session = new AppSession();
            // The server also offers the second mobile's number as an available ID. The expected
            // list below has it only once, at index 1, titled as a mobile number.
            lock (session.Server.State.Sync)
                session.Server.State.AvailableOutGoingCallerIds.Add(new JsonObject { ["Number"] = "4512345679", ["Location"] = "Offered own" });
            session.LogIn();
            var vm = OpenCallerIdPage(session);
            Assert.Equal(
                new[] { "4512345678", "4512345679", "4570000000", "4570000600", "4570000601", "70000000", "anonymous" },
                session.Run(() => vm.Collection.Select(x => x.Number).ToArray()));
            // Index 1 is that second mobile. Index 5, 70000000, is titled as the company main
            // number and comes before the hidden entry, "anonymous".
            Assert.Equal(AppResources.MyMobileNumber, session.Run(() => vm.Collection[1].Title));
            Assert.Equal(AppResources.CompanyMainNumber, session.Run(() => vm.Collection[5].Title));

            // When the server has no current caller ID for the mobile, the mobile itself is on.
            session.Do("back");
            lock (session.Server.State.Sync)
                session.Server.State.FindPhone("4512345678").PhoneType = 4;
            // Reopening the page reloads from the server, so the change made under the lock takes
            // effect without logging in again.
            OpenCallerIdPage(session);
            Assert.Contains($"{AppResources.MyMobileNumber} | +45 4512345678 | [switch  on]", session.Screen);
            Assert.Contains("Main number | +45 4570000000 | [switch  off]", session.Screen);
        }

        [Fact]
        public void CallerIdPlans_CreateEditAndDelete_ReloadTheList()
        {
            using var session = new AppSession();
            session.LogIn();
            var vm = OpenCallerIdPage(session);
            // The seed holds one plan, "Evening", which loads after the page opens.
            session.WaitUntil(() => vm.ScheduleCollection.Count == 1 && !vm.IsBusy);
            Assert.Contains("Evening", session.Screen);

            session.Do($"tap {AppResources.CreatePlan}");
            session.WaitUntil(() => On<OutgoingCallerIDPlanPage>() != null);
            // Save stays disabled until a name is entered.
            Assert.Contains($"[button {AppResources.Save} (disabled)]", session.Screen);
            session.Do("type nameEntry Morning");
            session.Do("type starttimePicker 07:30");
            session.Do($"tap {AppResources.Repeat}");
            Assert.NotNull(Top<OutgoingCallerIDPlanRepeatedDaysPage>(session));
            // A new plan's days start on Monday through Friday, so switching off Monday and
            // Wednesday leaves Tue, Thu and Fri. That is the row below and the saved flags false,
            // true, false, true, true, false, false.
            session.Do("tap mondaySwitch");
            session.Do("tap wednesdaySwitch");
            session.Do("back");
            session.Do($"type numberPicker {AppResources.Hidden}");
            HostApp.Device.Take();
            session.Do($"tap {AppResources.Save}");
            session.WaitUntil(() => vm.ScheduleCollection.Count == 2 && !vm.IsBusy);
            // The toast joins the plan name and the message with two spaces.
            Assert.Contains($"toast: Morning  {AppResources.ScheduleSavedSuccessfully}", HostApp.Device.Take());
            Assert.Contains($"{AppResources.Tue}, {AppResources.Thu}, {AppResources.Fri},  | 07:30", session.Screen);
            var saved = Schedules(session).Single(x => (string)x["Title"] == "Morning");
            // The plan is stored for the current mobile. Choosing Hidden is stored as "anonymous".
            Assert.Equal(("4512345678", "07:30", "anonymous"), ((string)saved["Mobile"], (string)saved["StartTime"], (string)saved["OutgoingMobile"]));
            Assert.Equal(new[] { false, true, false, true, true, false, false },
                new[] { "Monday", "Tuesday", "Wednesday", "Thursday", "Friday", "Saturday", "Sunday" }.Select(d => (bool)saved[d]).ToArray());

            session.Do("tap Morning");
            session.WaitUntil(() => On<OutgoingCallerIDPlanPage>() != null);
            session.Do("type nameEntry Early");
            // Picker items are entered as the formatted number, two spaces, then the title.
            session.Do("type numberPicker +45 4570000600  Sales queue");
            session.Do($"tap {AppResources.Save}");
            session.WaitUntil(() => On<OutgoingCallerIDPage>() != null && !vm.IsBusy);
            Assert.Contains("Early", session.Screen);
            // Editing keeps the plan's ID and only changes the chosen caller ID on the server.
            Assert.Equal("4570000600", (string)Schedules(session).Single(x => (int)x["ID"] == (int)saved["ID"])["OutgoingMobile"]);

            session.Do("tap Early");
            session.WaitUntil(() => On<OutgoingCallerIDPlanPage>() != null);
            session.Do("tap f1f8");
            Assert.Equal(AppResources.OutgoingCallerIdDeletePlanConfirmation, WaitForDialog(session).Message);
            session.Do($"answer {AppResources.Yes}");
            // Deleting asks for confirmation. After Yes, the app returns to the list and reloads
            // it back to the one seeded plan.
            session.WaitUntil(() => On<OutgoingCallerIDPage>() != null && vm.ScheduleCollection.Count == 1 && !vm.IsBusy);
            Assert.DoesNotContain("Early", session.Screen);
            Assert.DoesNotContain(Schedules(session), x => (int)x["ID"] == (int)saved["ID"]);
        }

        [Fact]
        public void CallerIdPlan_NeedsACallerIdAndAFutureEnd_AndItsRepeatDaysStartOnCustom()
        {
            using var session = new AppSession();
            session.LogIn();
            OpenCallerIdPage(session);
            session.Do($"tap {AppResources.CreatePlan}");
            session.WaitUntil(() => On<OutgoingCallerIDPlanPage>() != null);
            session.Do("type nameEntry Weekend");

            // A new plan's days page starts on work days; "all days" then one switch off is kept
            // when the page opens again, on custom.
            session.Do($"tap {AppResources.Repeat}");
            Assert.Contains("[switch mondaySwitch on]", session.Screen);
            Assert.Contains("[switch saturdaySwitch off]", session.Screen);
            // All days sets every switch, then Monday is switched off. Reopening the page shows
            // Monday still off and Sunday on, so the custom choice is kept.
            session.Do($"tap {AppResources.AllDays}");
            session.Do("tap mondaySwitch");
            session.Do("back");
            session.Do($"tap {AppResources.Repeat}");
            Assert.Contains("[switch mondaySwitch off]", session.Screen);
            Assert.Contains("[switch sundaySwitch on]", session.Screen);
            session.Do("back");
            Assert.Contains($"{AppResources.Tue}, {AppResources.Wed}, {AppResources.Thu}, {AppResources.Fri}, {AppResources.Sat}, {AppResources.Sun}", session.Screen);

            session.Do($"tap {AppResources.Save}");
            // Saving without a chosen caller ID is refused with this dialog, before any date
            // check.
            Assert.Equal(AppResources.SelectNumberYouWantToApplyPlanFor, WaitForDialog(session).Message);
            session.Do($"answer {AppResources.Ok}");

            session.Do($"type numberPicker {AppResources.Hidden}");
            session.Do($"tap {AppResources.PlannedEndDate}");
            // An end date of today counts as not in the future, so this save is refused and
            // nothing reaches the server.
            session.Do($"type endDatePicker {DateTime.Today:yyyy-MM-dd}");
            session.Do($"tap {AppResources.Save}");
            Assert.Equal(AppResources.EnddateShouldBeInFutureMessage, WaitForDialog(session).Message);
            session.Do($"answer {AppResources.Ok}");
            Assert.DoesNotContain(Schedules(session), x => (string)x["Title"] == "Weekend");

            session.Do($"type endDatePicker {DateTime.Today.AddDays(7):yyyy-MM-dd}");
            session.Do($"tap {AppResources.Save}");
            session.WaitUntil(() => On<OutgoingCallerIDPage>() != null);
            var saved = Schedules(session).Single(x => (string)x["Title"] == "Weekend");
            // With a date seven days ahead the save goes through. The server stores that date as
            // the plan's EndDate.
            Assert.Equal(DateTime.Today.AddDays(7), (DateTime)saved["EndDate"]);
        }

        [Fact]
        public void Dialer_DigitsShowTheContact_CallAsksForTheCallerIdSetsItAndDials()
        {
            using var session = new AppSession();
            session.LogIn();
            session.Do($"tab {AppResources.Dialer}");
            session.Do("tap 1");
            session.Do("tap 0");
            session.Do("tap 2");
            // Typing digits shows the matching contact under the number: 102 shows Bo Berg.
            Assert.Contains(" Bo Berg", session.Screen);
            session.Do("tap e8a5");
            session.Do("tap 1");
            Assert.Contains(" 101\n Anna Andersen", session.Screen.Replace("\r", ""));

            HostApp.Device.Take();
            session.Do("tap buttonCall");
            var sheet = WaitForDialog(session);
            // Calling first opens a sheet to choose the caller ID. The current one, Main number,
            // carries the Selected marker.
            Assert.Equal(AppResources.ChooseOutgoingCallerID, sheet.Title);
            Assert.Contains($"+45 4570000000  Main number  ({AppResources.Selected})", sheet.Choices);
            session.Do("answer +45 4570000600  Sales queue");
            // The dialed number is cleared only after the call goes out, so this wait also covers
            // the asynchronous caller ID change.
            session.WaitUntil(() => string.IsNullOrEmpty(((DialerViewModel)On<DialerPage>().BindingContext).DialedNumber));
            var told = HostApp.Device.Take();
            Assert.Contains($"toast: {AppResources.OutgoingCallerIDChangedTo}: 4570000600.", told);
            Assert.Contains("dialing 101", told);
            // Choosing Sales queue sets it on the server before dialing 101.
            Assert.Equal("4570000600", CallerIdOf(session, "4512345678"));
        }

        [Fact]
        public void Dialer_CancelKeepsTheNumber_TheCurrentCallerIdDialsWithoutASet()
        {
            using var session = new AppSession();
            session.LogIn();
            session.Do($"tab {AppResources.Dialer}");
            session.Do("tap 1");
            session.Do("tap 0");
            session.Do("tap 4");
            HostApp.Device.Take();

            session.Do("tap buttonCall");
            WaitForDialog(session);
            // Cancelling the sheet keeps the typed number on screen. The device is told nothing,
            // so no dial happens and no caller ID is set.
            session.Do($"answer {AppResources.Cancel}");
            Assert.Contains(" 104", session.Screen);
            Assert.Empty(HostApp.Device.Take());

            session.Do("tap buttonCall");
            Assert.Contains($"+45 4570000000  Main number  ({AppResources.Selected})", WaitForDialog(session).Choices);
            session.Do($"answer +45 4570000000  Main number  ({AppResources.Selected})");
            // Picking the already selected ID dials directly: the only device line is the dial,
            // with no change toast, and the server keeps Main number.
            Assert.Equal(new[] { "dialing 104" }, HostApp.Device.Take());
            Assert.Equal("4570000000", CallerIdOf(session, "4512345678"));
        }

        [Fact]
        public void LocalContacts_SearchByNameNumberEmailOrLabel_DialATypedNumberOrASelectedContact()
        {
            using var session = new AppSession();
            session.LogIn();
            session.Do($"tab {AppResources.Dialer}");
            session.Do("tap f064");
            // Opens the local contacts page and waits until its contacts have loaded.
            session.WaitUntil(() => On<LocalContactsDialerPage>()?.BindingContext is LocalContactsDialerViewModel vm && !vm.IsBusy);
            Assert.Contains("4) Pizza Roma | 70 20 30 40 | Work", session.Screen);
            Assert.Contains($"[button {AppResources.Call} (disabled)]", session.Screen);

            // The search entry is addressed by the first word of its placeholder text.
            var search = AppResources.NameNumberOrEmail.Split(' ')[0];
            // Each tuple holds the search text, the expected first result row, and how many rows
            // match. A count above 1 means a "2) " row must appear. A search can match a name, a
            // number typed without spaces, an email or a label.
            foreach (var (text, first, count) in new[] { ("mum", "Mum | 21 22 23 24", 2), ("3344", "Dentist Hansen", 1), ("clinic", "Dentist Hansen", 1), ("home", "Mum | 86 12 34 56", 1) })
            {
                session.Do($"type {search} {text}");
                var screen = session.Screen;
                Assert.Contains($"1) {first}", screen);
                Assert.Equal(count > 1, screen.Contains("2) "));
                Assert.Contains($"[button {AppResources.Call} (disabled)]", screen);
            }

            // A number that matches no listed contact enables the Call button.
            session.Do($"type {search} 12121212");
            Assert.Contains($"[button {AppResources.Call}]", session.Screen);
            HostApp.Device.Take();
            session.Do($"tap {AppResources.Call}");
            WaitForDialog(session);
            session.Do($"answer +45 4570000000  Main number  ({AppResources.Selected})");
            Assert.Contains("dialing 12121212", HostApp.Device.Take());

            session.Do($"type {search} pizza");
            // Selecting a contact calls it straight away, through the same caller ID sheet.
            session.Do("select 1");
            WaitForDialog(session);
            session.Do($"answer {AppResources.Hidden}");
            // The dial comes after the asynchronous caller ID set, so device lines are gathered
            // until it arrives. The contact's spaced number is dialed as plain digits.
            WaitForDevice(session, "dialing 70203040");
            Assert.Equal("anonymous", CallerIdOf(session, "4512345678"));
        }

        static HLRViewModel OpenHlr(AppSession session, string mobile)
        {
            // The HLR page is pushed through the app's command on the UI thread. It first asks
            // which mobile to configure.
            session.Run(() => RA.Commands.PushModalAsyncCommand.Execute(typeof(HLRPage)));
            Assert.Equal(new[] { "+45 4512345678", "+45 4512345679", AppResources.Cancel }, WaitForDialog(session).Choices);
            session.Do($"answer {mobile}");
            session.WaitUntil(() => On<HLRPage>()?.BindingContext is HLRViewModel vm && !vm.IsBusy);
            return (HLRViewModel)Top<HLRPage>(session).BindingContext;
        }

        [Fact]
        public void Hlr_LoadsTheTargets_SavesOnBack_AndIsLockedWhenTheOperatorForwards()
        {
            using var session = new AppSession();
            session.LogIn();
            OpenHlr(session, "+45 4512345678");
            var screen = session.Screen;
            // Entries are shown by field name. The busy target's contact name, Bo Berg, is shown
            // under its entry.
            Assert.Contains("[entry UnavailExtension: 600]", screen);
            Assert.Contains("[entry TimeOut: 20]", screen);
            Assert.Contains("[entry BusyExtension: 102]\nBo Berg", screen.Replace("\r", ""));
            Assert.Contains("[entry DNDExtension: ]", screen);
            Assert.DoesNotContain(AppResources.HLRNotEnabledMessage, screen);

            session.Do("type DNDExtension 103");
            // Retyping the unchanged TimeOut of 20 is part of the edit.
            session.Do("type TimeOut 20");
            HostApp.Device.Take();
            session.Do("back");
            // Leaving the page saves: the success toast comes first, then the server row holds the
            // new DND target.
            WaitForDevice(session, $"toast: {AppResources.SettingsSavedSuccessfully}");
            Assert.Equal("103", (string)Hlr(session, 1)["DNDExtension"]);

            OpenHlr(session, "+45 4512345679");
            // For the second mobile the page reports that forwarding is not enabled. Every entry
            // whose name ends in Extension is disabled.
            Assert.Contains(AppResources.HLRNotEnabledMessage, session.Screen);
            Assert.False(session.Run(() => Screen.Items().Where(i => i.Element is Xamarin.Forms.Entry && i.Name.EndsWith("Extension")).Any(i => ((Xamarin.Forms.Entry)i.Element).IsEnabled)));
            session.Do("back");
            Assert.Null(Top<HLRPage>(session));
            // Leaving that page saves nothing, and the row keeps its seeded TimeOut of 30.
            Assert.Equal(30, (int)Hlr(session, 2)["TimeOut"]);
        }

        [Fact]
        public void Hlr_RefusesTheOwnNumberAndKeepsTheTimeOutWithin10To60()
        {
            using var session = new AppSession();
            session.LogIn();
            OpenHlr(session, "+45 4512345678");
            // Both the mobile's own number and the own extension 101 are refused as forwarding
            // targets with the validation message.
            foreach (var own in new[] { "4512345678", "101" })
            {
                session.Do($"type BusyExtension {own}");
                Assert.Contains(AppResources.ValidationErrorMessage_CantSetCallForwardingToOwnNumber, session.Screen);
            }
            session.Do("type BusyExtension 104");
            Assert.DoesNotContain(AppResources.ValidationErrorMessage_CantSetCallForwardingToOwnNumber, session.Screen);

            // TimeOut is clamped into 10 to 60: 5 becomes 10 and 75 becomes 60.
            session.Do("type TimeOut 5");
            Assert.Contains("[entry TimeOut: 10]", session.Screen);
            session.Do("type TimeOut 75");
            Assert.Contains("[entry TimeOut: 60]", session.Screen);

            // The own extension is entered again, so the form is left invalid before going back.
            session.Do("type UnavailExtension 101");
            HostApp.Device.Take();
            session.Do("back");
            Assert.Null(Top<HLRPage>(session));
            // Leaving with an invalid form closes the page without a save toast. The server row
            // keeps its seeded 600, 102 and 20, so the valid edits to BusyExtension and TimeOut
            // are not stored either.
            Assert.Empty(HostApp.Device.Take());
            var row = Hlr(session, 1);
            Assert.Equal(("600", "102", 20), ((string)row["UnavailExtension"], (string)row["BusyExtension"], (int)row["TimeOut"]));
        }
    }
}
