/*
 * Drives the Me tab of a logged-in app against the server, one fresh AppSession per test, and
 * checks each change on both sides: the server's state (employees, phones, state schedules) and
 * the app's own model. Most tests start from MeTab, which logs in, opens the tab and clears the
 * device lines. The helpers read app objects only on the UI thread, either inside WaitUntil or
 * through Run. Server state is read under its Sync lock where it is copied. Two theories call
 * model and view-model logic directly, with no session, to cover schedule-type detection and
 * number validation.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using WELVANOR.Host;
using WELVANOR.Models;
using WELVANOR.Resx;
using WELVANOR.ViewModels;
using WELVANOR.Views;
using Xunit;

namespace WELVANOR.Tests
{
    public class MeTests
    {
        /// <summary>
        /// The employee ID these tests treat as the logged-in user's own: state changes made on the
        /// Me tab are checked against the server's employee with this ID.
        /// </summary>
        const int Anna = 29029;
        /// <summary>
        /// Worked out once, when the class loads, in the yyyy-MM-dd form the date pickers are typed
        /// with.
        /// </summary>
        static readonly string Tomorrow = DateTime.Today.AddDays(1).ToString("yyyy-MM-dd");
        /// <summary>
        /// The rendered screen puts each element on its own line, so the assertions join
        /// neighbouring elements with this.
        /// </summary>
        static readonly string Nl = Environment.NewLine;

        /// <summary>
        /// A server phone is keyed by its number when PhoneType is 2 and by its extension
        /// otherwise, and DDI entries are skipped. For example, "101" finds the extension and
        /// "4512345678" the mobile. First throws when nothing matches.
        /// </summary>
        static Server.Phone Phone(AppSession s, string key) => s.Server.State.Phones.First(p => (p.PhoneType == 2 ? p.Number : p.Extension) == key && !p.IsDDI);
        static Server.Employee Employee(AppSession s) => s.Server.State.Employees.First(e => e.ID == Anna);
        /// <summary>
        /// Reads the app's model, so it is only called inside WaitUntil or Run, which run it on the
        /// UI thread.
        /// </summary>
        static Mivonixem Own(string number) => RA.L.LoggedInContact.Mivonixems.First(m => m.MobileOrExtension == number);
        /// <summary>
        /// Copies the schedules under the server's lock and deep-clones them, so later asserts read
        /// a snapshot the server can no longer change. Entries that are not JSON objects are
        /// skipped.
        /// </summary>
        static JsonObject[] Schedules(AppSession s) { lock (s.Server.State.Sync) return s.Server.State.StateSchedules.OfType<JsonObject>().Select(x => (JsonObject)x.DeepClone()).ToArray(); }
        /// <summary>
        /// As these tests use it, each Take hands back only the device lines told since the
        /// previous one. A toast therefore has to be found on the same poll that takes it.
        /// </summary>
        static bool Toasted(string text) => HostApp.Device.Take().Any(l => l.Contains("toast: " + text));
        /// <summary>
        /// Waits, by default for up to 10 s, for any dialog to open, then returns the first one.
        /// Both reads lock HostApp.Dialogs because the UI thread fills that list.
        /// </summary>
        static Dialog Dialog(AppSession s) { s.WaitUntil(() => { lock (HostApp.Dialogs) return HostApp.Dialogs.Count > 0; }); lock (HostApp.Dialogs) return HostApp.Dialogs[0]; }
        /// <summary>
        /// Reads the navigation stack directly when already on the UI thread, as inside WaitUntil.
        /// From the test thread it calls itself again through Run, so the stack is only ever read
        /// on the UI thread.
        /// </summary>
        static bool Top<T>(AppSession s) => HostApp.Ui.IsCurrent ? HostApp.Navigation.ModalStack.LastOrDefault() is T : s.Run(() => Top<T>(s));

        /// <summary>
        /// Waiting for "101" (the own extension row) means the tab's phones have loaded. The final
        /// Take discards login-time lines, so later toasts come from the test's own actions.
        /// </summary>
        static AppSession MeTab()
        {
            var session = new AppSession();
            session.LogIn();
            session.Do("tab " + AppResources.Me);
            session.WaitForScreen("101");
            HostApp.Device.Take();
            return session;
        }

        /// <summary>
        /// Server state is set before login, so the first load already carries the meeting state, a
        /// dual call on the mobile and a call forward on 101. Each assertion pins the order of
        /// elements: the marks f064 (forward) and f337 (dual) follow their numbers and come before
        /// the f0ae action icon.
        /// </summary>
        [Fact]
        public void MeTab_ShowsOwnHeaderPhonesMarksEmailDdiAndCalendar()
        {
            using var session = new AppSession();
            session.Server.SetEmployeeStateAsync(Anna, (int)EmployeeState.Meeting, "Room 4").Wait();
            session.Server.SetPhoneFlagAsync("4512345678", "dual", true, "4522222222").Wait();
            session.Server.SetPhoneFlagAsync("101", "callforward", true, "4533333333").Wait();
            session.LogIn();
            session.Do("tab " + AppResources.Me);
            session.WaitForScreen("Team meeting");

            var screen = session.Screen;
            Assert.Contains($"[image picturedark.png]{Nl}Anna Andersen{Nl}[icon f007]{Nl}Sales manager{Nl}{AppResources.Meeting}{Nl}Room 4", screen);
            Assert.Contains($"101{Nl}[icon f064]{Nl}[icon f0ae]", screen);
            Assert.Contains($"+45 4512345678 - 8101{Nl}[icon f337]{Nl}[icon f0ae]", screen);
            Assert.Contains($"+45 4512345679 - 8102{Nl}[icon f0ae]", screen);
            Assert.Contains("anna@demo.example", screen);
            Assert.Contains("+45 4570000101", screen);
            Assert.Contains("Customer call", screen);
        }

        /// <summary>
        /// Tapping the current state in the header opens a choice. Picking a state waits for both
        /// the server record and the app's contact, then for the success toast. A change to another
        /// employee (29030) made only on the server must also reach the app's contact list.
        /// </summary>
        [Fact]
        public void OwnState_ChangesFromTheHeader_AndWithSpecify()
        {
            using var session = MeTab();
            session.Do("tap " + AppResources.Available);
            session.Do("answer " + AppResources.Lunch);
            session.WaitUntil(() => Employee(session).StateID == (int)EmployeeState.Lunch && RA.L.LoggedInContact.EmployeeState == EmployeeState.Lunch);
            session.WaitUntil(() => Toasted(AppResources.EmployeeStateChangedSuccessfully));
            session.Server.SetEmployeeStateAsync(29030, (int)EmployeeState.Lunch, "").Wait();
            session.WaitUntil(() => RA.L.ContactsViewModel.Contacts.FindMivonixem("102").Parent.EmployeeState == EmployeeState.Lunch);

            // Specify opens the specifier page, where the state is chosen again. The description
            // contains & and # to check that those characters survive the trip to the server and
            // back to the header.
            session.Do("tap " + AppResources.Lunch);
            session.Do("answer " + AppResources.Specify);
            Assert.True(Top<EmployeeStateSpecifierPage>(session));
            session.Do("tap " + AppResources.Lunch);
            session.Do("answer " + AppResources.Meeting);
            session.Do("type customTextEditor Room 4 & #5");
            session.Do("tap " + AppResources.Save);

            session.WaitUntil(() => Employee(session).StateID == (int)EmployeeState.Meeting && Employee(session).Description == "Room 4 & #5");
            session.WaitUntil(() => !Top<EmployeeStateSpecifierPage>(session));
            session.WaitForScreen($"{AppResources.Meeting}{Nl}Room 4 & #5");
        }

        /// <summary>
        /// Opens the states page from the menu. Busy is saved with a description and DND picked in
        /// the picker, and the test waits for both the server (state, description, phone 101 DND)
        /// and the app (own phone, own state, the page back on top).
        /// </summary>
        [Fact]
        public void StatesPage_SetsStateWithDescriptionAndDndNow_OrSchedulesIt()
        {
            using var session = MeTab();
            session.Do("menu");
            session.Do("select " + AppResources.States);
            Assert.True(Top<StatesPage>(session));

            session.Do("tap " + AppResources.Busy);
            Assert.True(Top<ChangeStateDetailsPage>(session));
            session.Do($"type {AppResources.Description} Customer visit");
            session.Do("tap dndPauseSwitch");
            session.Do("type picker " + AppResources.DND);
            session.Do("tap " + AppResources.Save);
            session.WaitUntil(() => Employee(session).StateID == (int)EmployeeState.Busy && Employee(session).Description == "Customer visit" && Phone(session, "101").Dnd);
            session.WaitUntil(() => Own("101").State == MivonixemState.DND && RA.L.LoggedInContact.EmployeeState == EmployeeState.Busy && Top<StatesPage>(session));

            // Sick gets an expiry and a delayed start tomorrow from 09:00 to 10:30. The server
            // then holds 3 schedules (2 seeded plus this one), the stored end converts back to
            // tomorrow 10:30 local, and the current state stays Busy because the start is still
            // ahead.
            session.Do("tap " + AppResources.Sick);
            session.Do("tap timeExpirationSwitch");
            session.Do("tap " + AppResources.DelayedStart);
            session.Do("type timePickerStart 09:00");
            session.Do("type datePickerStart " + Tomorrow);
            session.Do("type timePickerEnd 10:30");
            session.Do("type datePickerEnd " + Tomorrow);
            session.Do("tap " + AppResources.Save);
            session.WaitUntil(() => Schedules(session).Length == 3);
            var saved = Schedules(session).Single(x => (int?)x["StartStateID"] == (int)EmployeeState.Sick);
            Assert.Equal(DateTime.Today.AddDays(1).AddHours(10.5), ((DateTime)saved["PlannedEndTime"]).ToLocalTime());
            Assert.Equal((int)EmployeeState.Busy, Employee(session).StateID);
            // The expected text is built inside Run so the app's date and time formats are read on
            // the UI thread.
            session.WaitForScreen(AppResources.Sick + Nl + session.Run(() => DateTime.Today.AddDays(1).AddHours(9).ToString(Helpers.Settings.DateFormat + "  " + Helpers.Settings.TimeFormat)));
        }

        /// <summary>
        /// The seeded DND schedule for 101 is listed and opens in DNDMePage. Saving it unchanged
        /// should give exactly one schedule with two actions, an ID above 1000 (which the test
        /// takes as the one the save wrote), and the seeded start of tomorrow 08:00.
        /// </summary>
        [Fact]
        public void StateSchedules_OpenInTheirEditorsAndSave_AndDeleteInEditMode()
        {
            using var session = MeTab();
            session.Do("menu");
            session.Do("select " + AppResources.States);
            session.WaitForScreen(AppResources.DND + ": 101");

            session.Do($"tap {AppResources.DND}: 101");
            Assert.True(Top<DNDMePage>(session));
            session.Do("tap " + AppResources.Save);
            session.WaitUntil(() => Schedules(session).Any(x => (int)x["ID"] > 1000 && ((JsonArray)x["Actions"]).Count == 2));
            session.WaitUntil(() => Top<StatesPage>(session));
            var dnd = Schedules(session).Single(x => ((JsonArray)x["Actions"]).Count == 2);
            Assert.Equal(DateTime.Today.AddDays(1).AddHours(8), ((DateTime)dnd["PlannedStartTime"]).ToLocalTime());

            // Gets the view model behind the page's "schedules" layout so the employee-state entry
            // can be selected through its command. The entry's Description field must show the
            // seeded "Lunch", and after saving, Single proves that only one Lunch schedule is
            // left, still starting tomorrow at 11:30.
            var schedules = session.Run(() => (StateSchedulesViewModel)((Xamarin.Forms.StackLayout)((StatesPage)HostApp.Navigation.ModalStack.Last()).FindByName("schedules")).BindingContext);
            session.WaitUntil(() => !schedules.IsBusy && schedules.Collection.Count == 2);
            session.Run(() => schedules.ItemSelectedCommand.Execute(schedules.Collection.First(r => r.StateScheduleType == StateScheduleType.EmployeeState)));
            Assert.True(Top<ChangeStateDetailsPage>(session));
            Assert.Contains($"[entry {AppResources.Description}: Lunch]", session.Screen);
            session.Do("tap " + AppResources.Save);
            session.WaitUntil(() => Schedules(session).Any(x => (int)x["ID"] > 1000 && (int?)x["StartStateID"] == (int)EmployeeState.Lunch));
            var lunch = Schedules(session).Single(x => (int?)x["StartStateID"] == (int)EmployeeState.Lunch);
            Assert.Equal(DateTime.Today.AddDays(1).AddHours(11.5), ((DateTime)lunch["PlannedStartTime"]).ToLocalTime());
            Assert.Equal("Lunch", (string)lunch["Description"]);

            // In edit mode the first trash icon (f2ed) deletes a schedule. The list in the app and
            // the server's list must both drop to one.
            session.WaitUntil(() => !schedules.IsBusy && schedules.Collection.Count == 2);
            session.Do("tap " + AppResources.Edit);
            session.Do("tap [icon f2ed]");
            session.WaitUntil(() => schedules.Collection.Count == 1);
            Assert.Single(Schedules(session));
        }

        /// <summary>
        /// Covers the own phone row in one session. DND is set and removed from the row's menu, and
        /// the f056 mark appears before 101 while DND is on. Pause set only on the server must
        /// reach the app, and saving PauseMePage while paused removes it.
        /// </summary>
        [Fact]
        public void OwnPhoneRow_SetsAndRemovesDndPauseCallForwardAndDualCall_AndFollowsTheServer()
        {
            using var session = MeTab();
            session.Do("tap 101");
            session.Do("answer " + AppResources.SetDND);
            session.WaitUntil(() => Phone(session, "101").Dnd);
            session.WaitForScreen($"[icon f056]{Nl}101");
            session.Do("tap 101");
            session.Do("answer " + AppResources.RemoveDND);
            session.WaitUntil(() => !Phone(session, "101").Dnd && Own("101").State == MivonixemState.Online);

            session.Server.SetPhoneFlagAsync("101", "pause", true).Wait();
            session.WaitUntil(() => Own("101").State == MivonixemState.Paused);
            session.Do("tap [icon f0ae]");
            session.Do("answer " + AppResources.Pause);
            Assert.True(Top<PauseMePage>(session));
            session.Do("tap " + AppResources.Save);
            session.WaitUntil(() => !Phone(session, "101").Pause && Own("101").State == MivonixemState.Online);

            // Call forward and dual call run the same round: set 4522222222, see the mark, check
            // the matching server field, then tap the mark and confirm the dialog, which must name
            // the number. The wait clears both values on both sides, so each round starts clean.
            foreach (var (option, mark) in new[] { (AppResources.CFWD, "f064"), (AppResources.Dualcall, "f337") })
            {
                session.Do("tap [icon f0ae]");
                session.Do("answer " + option);
                session.Do("type numberEntry 4522222222");
                session.Do("tap " + AppResources.Save);
                session.WaitForScreen($"101{Nl}[icon {mark}]");
                Assert.Equal("4522222222", option == AppResources.CFWD ? Phone(session, "101").Cfwd : Phone(session, "101").Dual);
                session.Do($"tap [icon {mark}]");
                Assert.Contains("4522222222", Dialog(session).Message);
                session.Do("answer " + AppResources.Yes);
                session.WaitUntil(() => Own("101").CfwdValue == null && Own("101").DualCallValue == null && Phone(session, "101").Cfwd == null && Phone(session, "101").Dual == null);
            }

            // DND with an expiry tomorrow at 10:00 is set on the phone at once and also adds one
            // schedule to the two seeded ones, which makes 3.
            session.Do("tap [icon f0ae]");
            session.Do("answer " + AppResources.DND);
            session.Do("tap timeExpirationSwitch");
            session.Do("type timePickerEnd 10:00");
            session.Do("type datePickerEnd " + Tomorrow);
            session.Do("tap " + AppResources.Save);
            session.WaitUntil(() => Phone(session, "101").Dnd && Schedules(session).Length == 3);
            session.WaitForScreen($"[icon f056]{Nl}101");
        }

        /// <summary>
        /// Only the EmployeeState case gives the schedule a start state and an end state (8 and 2).
        /// That is what separates it from the DND case, which has the same actions 3 then 1. The
        /// Unknown rows show that 3 alone, 1 twice and 8 with 9 match no type, even though 1 alone
        /// is RemoveDND.
        /// </summary>
        [Theory]
        [InlineData(StateScheduleType.EmployeeState, 3, 1)]
        [InlineData(StateScheduleType.DND, 3, 1)]
        [InlineData(StateScheduleType.RemoveDND, 1)]
        [InlineData(StateScheduleType.Pause, 5, 4)]
        [InlineData(StateScheduleType.RemovePause, 4)]
        [InlineData(StateScheduleType.CallForward, 7, 6)]
        [InlineData(StateScheduleType.DualCall, 10, 11)]
        [InlineData(StateScheduleType.Unknown, 3)]
        [InlineData(StateScheduleType.Unknown, 1, 1)]
        [InlineData(StateScheduleType.Unknown, 8, 9)]
        public void ScheduleType_FollowsTheStateAndTheActionPairs(StateScheduleType expected, params int[] actions)
        {
            var schedule = new StateSchedule();
            if (expected == StateScheduleType.EmployeeState)
                (schedule.StartStateID, schedule.StateOnEnd) = (8, 2);
            schedule.Actions.AddRange(actions.Select(id => new StateScheduleAction { PhoneActionID = id, Extension = "101" }));
            Assert.Equal(expected, schedule.TryLocateScheduleType());
        }

        /// <summary>
        /// The error is named by its resource key and looked up in the current culture. Own numbers
        /// are refused in three forms: the extension (8101), the bare mobile (4512345678) and the
        /// mobile with +45 in front. The space in "45 22" fails the digits-only check, and an empty
        /// value fails before any other check.
        /// </summary>
        [Theory]
        [InlineData("", nameof(AppResources.ValidationErrorMessage_ThisFieldCantBeEmpty))]
        [InlineData("45 22", nameof(AppResources.ValidationErrorMessage_OnlyNumericCharacters))]
        [InlineData("8101", nameof(AppResources.ValidationErrorMessage_CantSetCallForwardingToOwnNumber))]
        [InlineData("4512345678", nameof(AppResources.ValidationErrorMessage_CantSetCallForwardingToOwnNumber))]
        [InlineData("+454512345678", nameof(AppResources.ValidationErrorMessage_CantSetCallForwardingToOwnNumber))]
        [InlineData("4522222222", null)]
        public void ForwardAndDualNumbers_AreChecked(string number, string error)
        {
            var mobile = new Mivonixem { PhoneType = PhoneType.Mobile, Number = "4512345678", Extension = "8101" };
            // Call forward and dual call must both apply the same rules to the same input.
            foreach (var action in new[] { PhoneActionID.CallForwardOn, PhoneActionID.DualCallOn })
            {
                var vm = new MePhoneactionViewModel(mobile, action, null) { PhoneActionParameterNumber = number };
                vm.ValidatePhoneNumberCommand.Execute(null);
                Assert.Equal(error == null, vm.IsValid);
                Assert.Equal(error == null ? null : AppResources.ResourceManager.GetString(error, AppResources.Culture), vm.PhoneNumberValidationProperty.Errors.FirstOrDefault());
            }
        }

        /// <summary>
        /// Each case gives hours relative to now: a null start means no delayed start, with end 1 h
        /// ago; a start 1 h ago; an end before the start; and an end equal to the start. The
        /// expected dialog must come up for both the state view model and the phone view model, and
        /// afterwards nothing has changed on the server.
        /// </summary>
        [Fact]
        public void TimedSaves_RefuseAPastStartOrEnd_AndAnEndNotAfterTheStart()
        {
            using var session = MeTab();
            var now = DateTime.Now;
            var cases = new (double? start, double end, string message)[]
            {
                (null, -1, AppResources.YouSelectedTimeInPastMessage),
                (-1, 2, AppResources.YouSelectedTimeInPastMessage),
                (2, 1, AppResources.EndtimeGreaterThanStarttimeMessage),
                (2, 2, AppResources.EndtimeGreaterThanStarttimeMessage),
            };
            foreach (var (start, end, message) in cases)
            {
                // With no delayed start, the start fields get the current time, but
                // DelayedStartIsChecked is false.
                var startAt = now.AddHours(start ?? 0);
                var endAt = now.AddHours(end);
                var states = session.Run(() => new ChangeStateDetailsViewModel());
                var phone = session.Run(() => new MePhoneactionViewModel(Own("101"), PhoneActionID.DNDOn, null));
                // Each chained tuple sets the phone view model first and then passes the same
                // values on to the state view model.
                session.Run(() =>
                {
                    states.Init(RA.L.LoggedInContact, EmployeeState.Sick, null);
                    (states.AutomaticTimeExpirationIsToggled, states.DelayedStartIsChecked) = (phone.AutomaticTimeExpirationIsToggled, phone.DelayedStartIsChecked) = (true, start.HasValue);
                    (states.PlannedStartDatePicker, states.PlannedStartTimePicker) = (phone.PlannedStartDatePicker, phone.PlannedStartTimePicker) = (startAt.Date, startAt.TimeOfDay);
                    (states.PlannedEndDatePicker, states.PlannedEndTimePicker) = (phone.PlannedEndDatePicker, phone.PlannedEndTimePicker) = (endAt.Date, endAt.TimeOfDay);
                });
                foreach (Func<System.Threading.Tasks.Task> save in new Func<System.Threading.Tasks.Task>[] { states.TrySave, phone.TrySave })
                {
                    // The task is discarded because TrySave waits on the dialog, which only the
                    // later "answer" closes. Waiting on it inside Run would hold the UI thread
                    // that the answer needs.
                    session.Run(() => { _ = save(); });
                    Assert.Equal(message, Dialog(session).Message);
                    session.Do("answer " + AppResources.Ok);
                }
            }
            // None of the refused saves reached the server: only the 2 seeded schedules are left,
            // 101 has no DND and the state is still Available.
            Assert.Equal(2, Schedules(session).Length);
            Assert.False(Phone(session, "101").Dnd);
            Assert.Equal((int)EmployeeState.Available, Employee(session).StateID);
        }
    }
}
