/*
 * Checks the Queues tab against the queues held by session.Server. The tests cover the list with
 * its header counts and filters, live changes from callers and members, the queue detail, adding
 * and removing members including the user's own phones, call history for queues and contacts, how
 * a call's direction is judged, and member order. Most tests start from OpenQueues. App state is
 * read through session.Run and server state under State.Sync. What the app tells the device, such
 * as result toasts and dialing, is read through HostApp.Device.Take, and dialogs through
 * HostApp.Dialogs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELVANOR.Helpers;
using WELVANOR.Host;
using WELVANOR.Models;
using WELVANOR.Resx;
using WELVANOR.Server;
using WELVANOR.ViewModels;
using Xunit;
using Queue = WELVANOR.Models.Queue;

namespace WELVANOR.Tests
{
    public class QueuesTests
    {
        /// <summary>
        /// Returns a logged-in session on the Queues tab, which the caller must dispose.
        /// beforeLogIn runs through session.Run before login, so the first load already sees its
        /// settings. Waiting for the 602 row makes sure the list has loaded before the test reads
        /// it.
        /// </summary>
        static AppSession OpenQueues(Action beforeLogIn = null)
        {
            var session = new AppSession();
            if (beforeLogIn != null)
                session.Run(beforeLogIn);
            session.LogIn();
            session.Do($"tab {AppResources.Queues}");
            session.WaitForScreen("| 602 | Switchboard |");
            return session;
        }

        /// <summary>
        /// The test keeps the Queue object this returns and polls its properties later, as with
        /// sales.DND, expecting live updates on that same object.
        /// </summary>
        static Queue Find(AppSession s, string ext) => s.Run(() => RA.L.QueuesViewModel.FindQueue(ext));

        /// <summary>
        /// Lists the extensions of the queues in ItemsSource, so the result follows the active
        /// filter and search.
        /// </summary>
        static List<int> Listed(AppSession s) => s.Run(() => RA.L.QueuesViewModel.ItemsSource.Cast<Queue>().Select(q => q.Extension).ToList());

        /// <summary>The screen as the UI thread sees it, for conditions (which already run there).</summary>
        static string Now() => WELVANOR.Host.Screen.Render();

        /// <summary>
        /// Gives the first line containing the text, or null when there is none; callers use ?.
        /// where the row may be missing.
        /// </summary>
        static string Row(string screen, string text) => screen.Split('\n').FirstOrDefault(l => l.Contains(text));

        /// <summary>
        /// Keeps only the numbered list rows, in screen order.
        /// </summary>
        static List<string> Rows(string screen) => screen.Split('\n').Where(l => System.Text.RegularExpressions.Regex.IsMatch(l, @"^\s+\d+\) ")).ToList();

        /// <summary>Waits until the device stand-in told a line with the text; answers all lines told.</summary>
        static string WaitForDevice(AppSession s, string text)
        {
            var seen = new List<string>();
            // Take runs each time the condition is checked and its lines are added up, so lines
            // told before the match are kept and returned together.
            s.WaitUntil(() => { seen.AddRange(HostApp.Device.Take()); return seen.Any(l => l.Contains(text)); });
            return string.Join("\n", seen);
        }

        static Dialog WaitForDialog(AppSession s)
        {
            // After waiting, the oldest pending dialog, at index 0, is returned.
            s.WaitUntil(() => { lock (HostApp.Dialogs) return HostApp.Dialogs.Count > 0; });
            lock (HostApp.Dialogs) return HostApp.Dialogs[0];
        }

        static List<QueueMemberInfo> Members(AppSession s, string ext)
        {
            // The member list is copied under the lock, so the caller can enumerate it after the
            // lock is released.
            lock (s.Server.State.Sync) return s.Server.State.FindQueue(ext).Members.ToList();
        }

        [Fact]
        public void QueuesTab_ShowsTheQueuesAndTheHeaderCountsFilterTheList()
        {
            using var s = OpenQueues();
            Assert.Contains($"| 600 | Sales |  {AppResources.Calls}: | 0 |  {AppResources.Agents}: | 3 |   {AppResources.Answered}: | 12 |   {AppResources.Dropout}: | 2", s.Screen);
            Assert.Contains("| 601 | Support |", s.Screen);
            // Total, including-me and waiting counts of 3, 2 and 1: three queues, the user is a
            // member of two, and callers wait in one.
            Assert.Equal((3, 2, 1), s.Run(() => (RA.L.QueuesViewModel.TotalQueues, RA.L.QueuesViewModel.IncludingMeQueues, RA.L.QueuesViewModel.WaitingInQueues)));

            s.Do($"tap {AppResources.IncludingMe}");
            Assert.Equal(new[] { 600, 602 }, Listed(s));
            s.Do($"tap {AppResources.WaitingInQueues}");
            Assert.Equal(new[] { 601 }, Listed(s));
            Assert.DoesNotContain("| 600 | Sales |", s.Screen);
            s.Do($"tap {AppResources.Total}");
            Assert.Equal(new[] { 600, 601, 602 }, Listed(s));

            // Every search word must match the same queue: the name and extension of one queue
            // match it, while another queue's name with that extension matches none; an empty
            // search restores all three.
            s.Do("type searchBar switch 602");
            Assert.Equal(new[] { 602 }, Listed(s));
            s.Do("type searchBar sales 602");
            Assert.Empty(Listed(s));
            s.Do("type searchBar ");
            Assert.Equal(new[] { 600, 601, 602 }, Listed(s));
        }

        [Fact]
        public void LiveQueueState_CallersMembersAndStatesChangeTheRowCountsAndDetail()
        {
            using var s = OpenQueues();
            s.Do("select Sales");
            s.WaitForScreen("101:0  Anna Andersen");

            // The caller object is kept so the caller can later leave by its Channel.
            var caller = s.Server.JoinQueueAsync("600", "4522222222", "Bob").Result;
            s.WaitForScreen("Bob");
            Assert.Contains(AppResources.WaitingInQueue, s.Screen);
            // Member rows read extension, colon, penalty, then name, so the member added with
            // penalty 2 shows as "104:2".
            s.Server.AddQueueMemberAsync("600", "104", 2).Wait();
            s.WaitForScreen("104:2  Dorte Dahl");
            // DND on extension 102, a Sales member, must raise the queue's DND count to 1 on the
            // live queue object.
            s.Server.SetPhoneFlagAsync("102", "dnd", true).Wait();
            var sales = Find(s, "600");
            s.WaitUntil(() => sales.DND == 1);

            s.Do("back");
            // Waiting queues rise from 1 to 2 because Sales now has a waiting caller too.
            s.WaitUntil(() => RA.L.QueuesViewModel.WaitingInQueues == 2);
            Assert.Contains($"{AppResources.Calls}: | 1 |  {AppResources.Agents}: | 4 |", Row(s.Screen, "| 600 |"));

            // The caller leaves unanswered, which raises Dropout from 2 to 3, and removing 101
            // takes Sales out of including-me (2 to 1). Now() renders on the thread where
            // conditions already run.
            s.Server.LeaveQueueAsync("600", caller.Channel).Wait();
            s.Server.RemoveQueueMemberAsync("600", "101").Wait();
            s.WaitUntil(() => RA.L.QueuesViewModel.WaitingInQueues == 1 && RA.L.QueuesViewModel.IncludingMeQueues == 1);
            s.WaitUntil(() => Row(Now(), "| 600 |")?.EndsWith($"{AppResources.Dropout}: | 3") == true);
            Assert.Contains($"{AppResources.Calls}: | 0 |  {AppResources.Agents}: | 3 |", Row(s.Screen, "| 600 |"));
            s.Do("select Sales");
            s.WaitForScreen("102:0  Bo Berg");
            Assert.DoesNotContain("Bob", s.Screen);
            Assert.DoesNotContain("101:0", s.Screen);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void QueueDetail_ShowsStatisticsMembersAndTheWaitingCallersWhenSet(bool showWaiting)
        {
            // ShowWaitingInQueue is set before login; with it off, the waiting caller is absent
            // from the detail.
            using var s = OpenQueues(() => Settings.ShowWaitingInQueue = showWaiting);
            s.Do("select Support");
            s.WaitForScreen("105:  Erik Eriksen");
            var screen = s.Screen;
            Assert.Contains("601 - Support (QueueDetailPage)", screen);
            Assert.Contains("linear", screen);
            Assert.Contains("88.2% (60s)", screen);
            // Support is linear, and its members must appear in this order.
            Assert.True(screen.IndexOf("103:  Carl") < screen.IndexOf("104:  Dorte") && screen.IndexOf("104:  Dorte") < screen.IndexOf("105:  Erik"));
            Assert.Equal(showWaiting, screen.Contains("Ole Olsen"));
            var support = Find(s, "601");
            if (showWaiting)
                s.WaitUntil(() => support.WaitingCallCollection[0].FormattedTalkTime != null);

            // Back on the list the cleared selection opens nothing; a member row opens the contact.
            var errors = HostApp.Errors.Count;
            s.Do("back");
            Assert.Contains("(QueuesPage)", s.Screen);
            // Going back must add no new error, so the count taken before the tap must stay the
            // same.
            Assert.Equal(errors, HostApp.Errors.Count);
            s.Do("select Support");
            s.Do("select Carl");
            s.WaitForScreen("Carl Christensen (ContactDetailPage)");
        }

        [Fact]
        public void AddMe_AddsUpdatesAndRemovesMyPhonesAndToastsTheResults()
        {
            using var s = OpenQueues();
            s.Do("select Sales");
            s.Do("tap e82b");
            s.WaitForScreen("(QueueAddMePage, modal)");
            // 101 is already a Sales member with priority 0 and its switch on, while the mobile is
            // off.
            Assert.Contains($"Anna Andersen - 101 | [switch switch on] | {AppResources.Priority}: | [entry entry: 0]", s.Screen);
            Assert.Contains("Anna Andersen - 4512345678 | [switch switch off]", s.Screen);

            // The modal page's view model comes from its BindingContext, so the second phone can
            // be toggled directly.
            var page = s.Run(() => (QueueAddMeViewModel)HostApp.Navigation.ModalStack.Last().BindingContext);
            // One save both updates 101's priority to 4 and adds the mobile, so both result toasts
            // appear among the lines told.
            s.Do("type entry 4");
            s.Run(() => page.QueueMemberCollection[1].IsToggled = true);
            s.Do("tap saveButton");
            var told = WaitForDevice(s, AppResources.HasBeenAddedSuccessfully);
            Assert.Contains(AppResources.HasBeenUpdatedSuccessfully, told);
            s.WaitForScreen("4512345678:0  Anna Andersen");
            s.WaitForScreen("101:4  Anna Andersen");
            Assert.Contains(Members(s, "600"), m => m.Member == "101" && m.Penalty == 4);

            s.Do("tap e82b");
            // Switching 101 off and saving removes it from the server's members and reports the
            // removal.
            s.Do("tap switch");
            s.Do("tap saveButton");
            WaitForDevice(s, AppResources.HasBeenRemovedSuccessfully);
            s.WaitUntil(() => !Now().Contains("101:4"));
            Assert.DoesNotContain(Members(s, "600"), m => m.Member == "101");
        }

        [Fact]
        public void AddAnotherMember_TypedNumberOrContactPhone_NonNumericRefused()
        {
            using var s = OpenQueues();
            s.Do("select Sales");
            s.Do("tap e828");
            s.WaitForScreen("(QueueAddNewMemberPage, modal)");
            // A number with letters keeps Add disabled, and the tap's reply says so.
            s.Do("type searchBar 45abc");
            Assert.Contains($"[button {AppResources.Add} (disabled)]", s.Screen);
            Assert.Contains("disabled", s.Do($"tap {AppResources.Add}"));

            s.Do("type searchBar 4599999999");
            // A priority above the range is clamped: 150 becomes 99.
            s.Do("type priorityEntry 150");
            Assert.Contains("[entry priorityEntry: 99]", s.Screen);
            s.Do($"tap {AppResources.Add}");
            Assert.Contains("4599999999", WaitForDialog(s).Message);
            s.Do($"answer {AppResources.Yes}");
            WaitForDevice(s, AppResources.HasBeenAddedSuccessfully);
            s.WaitForScreen("4599999999:99");
            Assert.Contains(Members(s, "600"), m => m.Member == "4599999999" && m.Penalty == 99);

            s.Do("tap e828");
            // Searching by name and selecting the first result adds that contact's extension once
            // the dialog is confirmed.
            s.Do("type searchBar Dorte");
            s.Do("select 1");
            WaitForDialog(s);
            s.Do($"answer {AppResources.Yes}");
            s.WaitForScreen("104:0  Dorte Dahl");
            Assert.Contains(Members(s, "600"), m => m.Member == "104");
        }

        [Fact]
        public void RemoveMember_InEditModeTrashAndConfirm()
        {
            using var s = OpenQueues();
            s.Do("select Sales");
            s.Do("tap e82d");
            s.WaitForScreen("101:0  Anna Andersen | [icon e82d]");
            // In edit mode lblRemove on the member row asks for confirmation naming the extension
            // and member.
            s.Do("tap lblRemove");
            Assert.Contains("101 - Anna Andersen", WaitForDialog(s).Message);
            s.Do($"answer {AppResources.Yes}");
            WaitForDevice(s, AppResources.HasBeenRemovedSuccessfully);
            s.WaitUntil(() => !Now().Contains("101:0"));
            Assert.DoesNotContain(Members(s, "600"), m => m.Member == "101");

            s.Do("back");
            // With 101 gone from Sales, including-me lists only 602.
            s.Do($"tap {AppResources.IncludingMe}");
            Assert.Equal(new[] { 602 }, Listed(s));
        }

        [Fact]
        public void QueueCallHistory_IncomingAllMissedByDay_TapCallsBack()
        {
            using var s = OpenQueues();
            s.Do("tap f111");
            s.WaitForScreen("4522222222 Karen Kjaer");
            var screen = s.Screen;
            Assert.Contains($"600 - {AppResources.call_history}", screen);
            // Today's group must come above yesterday's, and the caller's row falls between the
            // two headings.
            Assert.True(screen.IndexOf($"-- {AppResources.Today} --") < screen.IndexOf("4522222222") && screen.IndexOf("4522222222") < screen.IndexOf($"-- {AppResources.Yesterday} --"));
            Assert.Equal(2, Rows(s.Screen).Count);

            // Two rows show at first and All shows four; Missed and Incoming show two each, and
            // Incoming has no busy row.
            s.Do($"tap {AppResources.All}");
            Assert.Equal(4, Rows(s.Screen).Count);
            s.Do($"tap {AppResources.Missed}");
            Assert.Equal(2, Rows(s.Screen).Count);
            Assert.Contains("4555555555", s.Screen);
            s.Do($"tap {AppResources.Incoming}");
            Assert.Equal(2, Rows(s.Screen).Count);
            Assert.DoesNotContain("[busy]", s.Screen);

            // The device's earlier lines are dropped; selecting the first row opens a sheet whose
            // first choice dials the row's number.
            HostApp.Device.Take();
            s.Do("select 1");
            var sheet = WaitForDialog(s);
            s.Do($"answer {sheet.Choices[0]}");
            WaitForDevice(s, "dialing 4522222222");
        }

        [Fact]
        public void CallHistory_MineFromTheDrawerAndAContacts_FilterAndCallBack()
        {
            using var s = new AppSession();
            s.LogIn();
            s.Do("menu");
            s.Do($"select {AppResources.CallHistory}");
            s.WaitForScreen($"{AppResources.Me} - {AppResources.call_history}");
            // The user's own history holds six rows before any filter is chosen.
            s.WaitUntil(() => Rows(Now()).Count == 6);
            s.Do($"tap {AppResources.Incoming}");
            Assert.True(Rows(s.Screen).Count == 2 && Rows(s.Screen).All(r => r.Contains("4522222222 Karen Kjaer")));
            s.Do($"tap {AppResources.Outgoing}");
            Assert.Equal(2, Rows(s.Screen).Count);
            Assert.Contains("102 Bo Berg", s.Screen);
            s.Do($"tap {AppResources.Missed}");
            Assert.Equal(2, Rows(s.Screen).Count);
            s.Do("select 4533333333");
            s.Do($"answer {WaitForDialog(s).Choices[0]}");
            WaitForDevice(s, "dialing 4533333333");

            s.Do("back");
            s.Do($"tab {AppResources.Contacts}");
            // Tapping the extension on a contact's detail opens that contact's call history, and
            // selecting a row there is expected to dial without any sheet being answered.
            s.Do("select Carl");
            s.Do("tap 103");
            s.WaitForScreen($"Carl Christensen - {AppResources.call_history}");
            s.WaitForScreen("4512345679 Anna Andersen");
            s.Do("select 1");
            WaitForDevice(s, "dialing 4512345679");
        }

        [Fact]
        public void CallDirection_IsJudgedAgainstTheOwnNumbers()
        {
            using var s = new AppSession();
            s.LogIn();
            CallHistoryItem Item(string from, string to, string status, bool mine = true) => s.Run(() =>
            {
                // PhonesNumbers holds the owner's numbers, an extension and a mobile;
                // IsLoggedInContact tells whether the history is the user's own.
                var item = new CallHistoryItem { From = from, To = to, Status = status, PhonesNumbers = new PhonesNumbers(new List<string> { "101", "4512345678" }, "Anna") { IsLoggedInContact = mine } };
                // Interprete fills the direction and the other party from From, To and Status, and
                // must run before those are read.
                item.Interprete();
                return item;
            });
            QueueCallHistoryItem QueueItem(string from, string to, string status) => s.Run(() =>
            {
                var item = new QueueCallHistoryItem { From = from, To = to, Status = status, Queue = RA.L.QueuesViewModel.FindQueue("600") };
                item.Interprete();
                return item;
            });

            // A call from outside to 101 is Incoming, and the other number is the caller's.
            var incoming = Item("4522222222", "101", "ANSWERED");
            Assert.Equal((CallHistoryStateDirection.Incoming, "4522222222"), (incoming.CallStateDirection, incoming.OtherNumber));
            var outgoing = Item("4512345678", "4522334455", "ANSWERED");
            // From an own number it is Outgoing. In the user's own history the other party's name
            // is added, while in another contact's history the last two digits are masked as XX
            // with no name.
            Assert.Equal((CallHistoryStateDirection.Outgoing, "4522334455 Bo Berg"), (outgoing.CallStateDirection, outgoing.OtherMivonixemTitle));
            Assert.Equal("45223344XX", Item("4512345678", "4522334455", "ANSWERED", mine: false).OtherMivonixemTitle);
            // NO ANSWER and FAILED count as Missed whichever side placed the call; BUSY between
            // two extensions counts as Rejected.
            Assert.Equal(CallHistoryStateDirection.Missed, Item("4533333333", "101", "NO ANSWER").CallStateDirection);
            Assert.Equal(CallHistoryStateDirection.Missed, Item("101", "4533333333", "FAILED").CallStateDirection);
            Assert.Equal(CallHistoryStateDirection.Rejected, Item("101", "102", "BUSY").CallStateDirection);
            // A call between the owner's own two numbers counts as Incoming.
            Assert.Equal(CallHistoryStateDirection.Incoming, Item("101", "4512345678", "ANSWERED").CallStateDirection);

            // For a queue, calls to its extension are Incoming, calls from it are Outgoing, and
            // BUSY is Rejected.
            Assert.Equal(CallHistoryStateDirection.Incoming, QueueItem("4522222222", "600", "ANSWERED").CallStateDirection);
            Assert.Equal(CallHistoryStateDirection.Outgoing, QueueItem("600", "4522222222", "ANSWERED").CallStateDirection);
            Assert.Equal(CallHistoryStateDirection.Rejected, QueueItem("4522222222", "600", "BUSY").CallStateDirection);
        }

        [Fact]
        public void QueueReportFilters_IncomingKeepsIncomingMissedKeepsMissedAndRejectedAllMergesAndCaps()
        {
            using var s = OpenQueues();
            lock (s.Server.State.Sync)
            {
                var today = DateTime.Today;
                // Two records are added for today: an answered call from the queue and a busy call
                // to it, put in under the lock before the history is opened.
                s.Server.State.QueueReport.Add(new Cdr { ID = 901, Queue = 600, From = "600", To = "4511111111", Starttime = today.AddHours(1), Endtime = today.AddHours(1.1), Status = "ANSWERED" });
                s.Server.State.QueueReport.Add(new Cdr { ID = 902, Queue = 600, From = "4512121212", To = "600", Starttime = today.AddHours(2), Endtime = today.AddHours(2.1), Status = "BUSY" });
            }
            s.Do("tap f111");
            s.WaitForScreen("4522222222 Karen Kjaer");
            Assert.Equal(3, Rows(s.Screen).Count);
            s.Do($"tap {AppResources.Incoming}");
            Assert.Equal(2, Rows(s.Screen).Count);
            // Incoming leaves out the answered call placed from the queue.
            Assert.DoesNotContain("4511111111", s.Screen);
            s.Do($"tap {AppResources.Missed}");
            // Missed also keeps the busy (rejected) call: the two missed rows plus it make 3.
            Assert.Equal(3, Rows(s.Screen).Count);
            Assert.Contains("4512121212", s.Screen);
            s.Do($"tap {AppResources.All}");
            // All merges every record: the four earlier ones plus the two added make 6.
            Assert.Equal(6, Rows(s.Screen).Count);

            s.Do("back");
            // The row cap is set through session.Run before the page is reopened, so the new page
            // shows only three rows under All, in the asserted order.
            s.Run(() => Settings.QueueCallHistoryRowsCount = 3);
            s.Do("tap f111");
            s.WaitForScreen("4522222222 Karen Kjaer");
            s.Do($"tap {AppResources.All}");
            var rows = Rows(s.Screen);
            Assert.Equal(3, rows.Count);
            Assert.Contains("4533333333", rows[0]);
            Assert.Contains("4522222222", rows[1]);
            Assert.Contains("4512121212", rows[2]);
        }

        [Fact]
        public void MemberOrder_LinearByPriorityOthersByNumber_AndAddMeSavesNoUnchangedPosition()
        {
            using var s = OpenQueues();
            // Removing and re-adding 103 with priority 0 moves it after 104 and 105 in the linear
            // Support queue.
            s.Server.RemoveQueueMemberAsync("601", "103").Wait();
            s.Server.AddQueueMemberAsync("601", "103", 0).Wait();
            s.Do("select Support");
            s.WaitForScreen("103:  Carl");
            var screen = s.Screen;
            Assert.True(screen.IndexOf("104:  Dorte") < screen.IndexOf("105:  Erik") && screen.IndexOf("105:  Erik") < screen.IndexOf("103:  Carl"));
            Queue support = Find(s, "601"), sales = Find(s, "600");
            // RegulatePriority clamps: in the linear Support queue 0 becomes 1, and in Sales 150
            // becomes 99.
            Assert.Equal((1, 99), s.Run(() => (support.RegulatePriority(0), sales.RegulatePriority(150))));

            // A position gap (AddedOrder 3, 4, 5 shown as 1, 2, 3) is not an edit.
            s.Server.RemoveQueueMemberAsync("601", "104").Wait();
            // After 104 leaves and 101 joins, 101 has AddedOrder 5 but its entry shows position 3,
            // counted among the remaining members.
            s.Server.AddQueueMemberAsync("601", "101", 0).Wait();
            s.WaitForScreen("101:  Anna");
            s.Do("tap e82b");
            s.WaitForScreen("Anna Andersen - 101 | [switch switch on]");
            Assert.Contains("[entry entry: 3]", Row(s.Screen, "Anna Andersen - 101"));
            HostApp.Device.Take();
            var addMe = s.Run(() => (QueueAddMeViewModel)HostApp.Navigation.ModalStack.Last().BindingContext);
            // Saving with nothing changed must tell the device nothing and leave AddedOrder at 5;
            // TrySave runs through session.Run and the test waits until IsBusy clears.
            s.Run(addMe.TrySave);
            s.WaitUntil(() => !addMe.IsBusy);
            Assert.Empty(HostApp.Device.Take());
            Assert.Equal(5, Members(s, "601").Single(m => m.Member == "101").AddedOrder);
            s.Do("back");

            s.Do("back");
            s.Server.AddQueueMemberAsync("600", "100", 7).Wait();
            s.Do("select Sales");
            s.WaitForScreen("100:7  Reception");
            screen = s.Screen;
            // Sales is not linear, so members are listed by number, 100, 101, 108, although their
            // priorities are 7, 0 and 1.
            Assert.True(screen.IndexOf("100:7") < screen.IndexOf("101:0") && screen.IndexOf("101:0") < screen.IndexOf("108:1"));
        }
    }
}
