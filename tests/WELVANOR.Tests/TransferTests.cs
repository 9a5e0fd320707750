/*
 * These tests cover call transfer and the phones-activity page against the session's test server.
 * The server starts, answers and ends calls, and the app reacts to its events. The helpers read
 * the server's call list under its Sync lock, check the top modal page, and drain toasts and
 * dialogs from the host. Each transfer test logs in with EnableExtensionForTransfercall set,
 * answers a call on an extension and then works through TransfercallPage. The tests check where
 * the server says the call ended up, with its A and B sides.
 */
using System;
using System.Linq;
using WELVANOR.Helpers;
using WELVANOR.Host;
using WELVANOR.Models;
using WELVANOR.Resx;
using WELVANOR.Server;
using WELVANOR.Views;
using Xamarin.Forms;
using Xunit;

namespace WELVANOR.Tests
{
    public class TransferTests
    {
        const string Caller = "4522222222";

        /// <summary>
        /// When already on the UI thread it checks the last modal directly. Otherwise it calls
        /// itself again through s.Run, which reaches the first branch.
        /// </summary>
        static bool Top<T>(AppSession s) => HostApp.Ui.IsCurrent ? HostApp.Navigation.ModalStack.LastOrDefault() is T : s.Run(() => Top<T>(s));
        static int Modals(AppSession s) => s.Run(() => HostApp.Navigation.ModalStack.Count);
        /// <summary>
        /// Copies the active calls while holding the server's lock, so callers can filter the copy
        /// without holding the lock.
        /// </summary>
        static ActiveCall[] Calls(AppSession s) { lock (s.Server.State.Sync) return s.Server.State.ActiveCalls.ToArray(); }
        /// <summary>
        /// A consult leg has ConsultOf set. This picks the single original call whose A side is the
        /// caller, and Single throws if there is none or more than one.
        /// </summary>
        static ActiveCall CallFrom(AppSession s, string caller) => Calls(s).Single(c => c.ConsultOf == null && c.A.Extension == caller);
        /// <summary>
        /// Returns null when no consult leg exists; the attended-transfer checks rely on that.
        /// </summary>
        static ActiveCall Consult(AppSession s) => Calls(s).SingleOrDefault(c => c.ConsultOf != null);
        /// <summary>
        /// Take drains the device output, so a toast seen here is used up and will not match a
        /// later check.
        /// </summary>
        static bool Toasted(string text) => HostApp.Device.Take().Any(l => l.Contains("toast: " + text));
        static bool DrawerOpen(AppSession s) => s.Run(() => ((FlyoutPage)Application.Current.MainPage).IsPresented);
        static Mivonixem Phone(string key) => RA.L.ContactsViewModel.Contacts.FindMivonixem(key);

        static string Alert(AppSession s)
        {
            // Waits until at least one dialog has been raised, then returns the message of the
            // first one.
            s.WaitUntil(() => { lock (HostApp.Dialogs) return HostApp.Dialogs.Count > 0; });
            lock (HostApp.Dialogs) return HostApp.Dialogs[0].Message;
        }

        /// <summary>Anna logs in, with calls on her extension followed (Advanced settings).</summary>
        static AppSession LoggedIn(Action before = null)
        {
            var s = new AppSession();
            // The setting is written before LogIn, and an optional setup step runs with it, so
            // both hold from the first screen after login.
            s.Run(() => { Settings.EnableExtensionForTransfercall = true; before?.Invoke(); });
            s.LogIn();
            // Clears the output from the login so that later toast checks start from nothing.
            HostApp.Device.Take();
            return s;
        }

        /// <summary>A caller rings Anna's extension and she answers: the transfer page opens by itself.</summary>
        static ActiveCall Answer(AppSession s, string caller = Caller)
        {
            var call = s.Server.StartCallAsync(caller, "101").Result;
            s.Server.AnswerCallAsync(call.ID).Wait();
            // Nothing is tapped here; the test waits for the transfer page to appear by itself.
            s.WaitUntil(() => Top<TransfercallPage>(s));
            return call;
        }

        static ActiveCall StartConsult(AppSession s)
        {
            s.Do("tap [icon f2a0]");
            // Waits for both the page and the server-side consult leg, so the returned value is
            // never null.
            s.WaitUntil(() => Top<AttendedTransferPage>(s) && Consult(s) != null);
            return Consult(s);
        }

        [Fact]
        public void AnsweredCallOnOwnExtension_OpensTransferPageWithItsTabs_AndTheDrawerButtonReopensIt()
        {
            using var s = LoggedIn();
            var call = Answer(s);
            Assert.Contains("Bo Berg", s.Screen);
            s.Do("tap " + AppResources.Me);
            // The Me tab lists the user's own phones; this one is shown with its number and an
            // extension.
            Assert.Contains("+45 4512345679 - 8102", s.Screen);
            s.Do("tap " + AppResources.Queues);
            Assert.Contains("Switchboard", s.Screen);

            s.Do("tap [icon e802]");
            s.WaitUntil(() => Modals(s) == 0);
            // The drawer may already be open after the modals close, so the menu command is only
            // sent when it is not.
            if (!DrawerOpen(s))
                s.Do("menu");
            s.Do("tap " + AppResources.TransferCallIsActive);
            s.WaitUntil(() => Top<TransfercallPage>(s));

            s.Server.EndCallAsync(call.ID).Wait();
            // Ending the call must close every modal and clear the running flag. After that the
            // drawer entry for the active transfer is gone.
            s.WaitUntil(() => Modals(s) == 0 && !RA.L.TransfercallHandler.TransfercallRunningFlag);
            Assert.DoesNotContain(AppResources.TransferCallIsActive, s.Screen);
        }

        [Fact]
        public void BlindTransfer_ToAContactsPhone_AnOwnPhone_AndAQueue_MovesTheCallAndClosesThePages()
        {
            using var s = LoggedIn();
            Answer(s);
            s.Do("select Bo Berg");
            s.WaitUntil(() => Top<TransfercallContactDetailPage>(s));
            Assert.Contains($"Bo Berg{Environment.NewLine}[icon f007]", s.Screen);
            // Blind transfer from the contact detail page. The server then shows the caller's B
            // side on extension 102, and the confirmation toast names the target.
            s.Do("tap [icon f101]");
            s.WaitUntil(() => Modals(s) == 0);
            s.WaitUntil(() => Toasted(AppResources.CallTransferredSuccessfullyTo + " 102"));
            Assert.Equal("102", CallFrom(s, Caller).B.Extension);

            Answer(s, "4533333333");
            s.Do("tap " + AppResources.Me);
            var vm = RA.L.TransfercallHandler.TransfercallViewModel;
            // An own phone is picked by setting the view model's selection and calling
            // BlindTransfer directly on the UI thread; the returned task is awaited.
            s.Run(() => vm.SelectedMivonixem = RA.L.LoggedInContact.Mivonixems.First(m => m.MobileOrExtension == "4512345679"));
            s.Run(() => vm.BlindTransfer()).Wait();
            s.WaitUntil(() => Modals(s) == 0);
            Assert.Equal("4512345679", CallFrom(s, "4533333333").B.Number);

            Answer(s, "4544444444");
            s.Do("tap " + AppResources.Queues);
            // Selecting a queue transfers at once; the call then waits in queue 602 under the
            // caller's number.
            s.Do("select Switchboard");
            s.WaitUntil(() => Modals(s) == 0);
            s.WaitUntil(() => Toasted(AppResources.CallTransferredSuccessfullyTo + " 602"));
            lock (s.Server.State.Sync)
                Assert.Contains(s.Server.State.FindQueue("602").Waiting, w => w.CallerID == "4544444444");
        }

        [Fact]
        public void BlindTransfer_RefusesDndBusyRingingAndOfflineTargets()
        {
            using var s = LoggedIn();
            // A separate call to 104 is started first, so that one target is in a call when the
            // transfers are tried.
            s.Server.StartCallAsync("4566666666", "104").Wait();
            Answer(s);
            s.WaitUntil(() => Phone("104").State == MivonixemState.Speaking && Phone("107").State == MivonixemState.Offline);
            // Each target is tried in turn. The alert must match its message, then it is
            // dismissed, and going back returns to the transfer page before the next target.
            foreach (var (name, message) in new[]
            {
                ("Erik Eriksen", AppResources.NotPossibleToTransferCallToDNDMessage),
                ("Carl Christensen", AppResources.NotPossibleToTransferCallToSpeakingRingingMessage),
                ("Dorte Dahl", AppResources.NotPossibleToTransferCallToSpeakingRingingMessage),
                ("Gustav Holm", AppResources.NotPossibleToTransferCallToOfflineMessage),
            })
            {
                s.Do("select " + name);
                s.WaitUntil(() => Top<TransfercallContactDetailPage>(s));
                s.Do("tap [icon f101]");
                Assert.Equal(message, Alert(s));
                s.Do("answer " + AppResources.Ok);
                s.Do("back");
                s.WaitUntil(() => Top<TransfercallPage>(s));
            }
            // After all refusals the original call is still on Anna's extension 101.
            Assert.Equal("101", CallFrom(s, Caller).B.Extension);
        }

        [Fact]
        public void AttendedTransfer_ShowsTheProgress_ThenCancelsOrCompletes()
        {
            using var s = LoggedIn();
            // Clearing ConsultAutoAnswer keeps the consult leg ringing until the test answers it,
            // so the state before the answer can be checked.
            s.Server.State.ConsultAutoAnswer = null;
            Answer(s);
            s.Do("select Bo Berg");
            var consult = StartConsult(s);
            Assert.Equal("102", consult.B.Extension);
            s.WaitForScreen("Bo Berg");
            // The Transfer button is missing while the consult leg is unanswered and only appears
            // once it is answered.
            Assert.DoesNotContain($"[button {AppResources.Transfer}]", s.Screen);
            s.Server.AnswerCallAsync(consult.ID).Wait();
            s.WaitForScreen($"[button {AppResources.Transfer}]");

            // Cancel removes the consult leg and keeps the call on 101. It also returns to the
            // contact detail page with a toast.
            s.Do("tap " + AppResources.Cancel);
            s.WaitUntil(() => Top<TransfercallContactDetailPage>(s));
            Assert.Null(Consult(s));
            Assert.Equal("101", CallFrom(s, Caller).B.Extension);
            Assert.True(Toasted(AppResources.CancelAttendedTransferDoneSuccessfully));

            // A second consult from the same detail page, this time completed.
            consult = StartConsult(s);
            Assert.DoesNotContain($"[button {AppResources.Transfer}]", s.Screen);
            s.Server.AnswerCallAsync(consult.ID).Wait();
            s.WaitForScreen($"[button {AppResources.Transfer}]");
            s.Do("tap " + AppResources.Transfer);
            s.WaitUntil(() => Modals(s) == 0);
            var moved = CallFrom(s, Caller);
            // After completion the original call is answered and its B side is 102, and no consult
            // leg is left.
            Assert.True(moved.Answered);
            Assert.Equal("102", moved.B.Extension);
            Assert.Null(Consult(s));
        }

        [Fact]
        public void AttendedTransfer_EndOfEitherCall_ClosesThePages()
        {
            using var s = LoggedIn();
            var call = Answer(s);
            s.Do("select Bo Berg");
            var consult = StartConsult(s);
            // Ending only the consult leg goes back to the contact detail page.
            s.Server.EndCallAsync(consult.ID).Wait();
            s.WaitUntil(() => Top<TransfercallContactDetailPage>(s));

            StartConsult(s);
            // Ending the original call during a consult closes every page and clears the running
            // flag.
            s.Server.EndCallAsync(call.ID).Wait();
            s.WaitUntil(() => Modals(s) == 0 && !RA.L.TransfercallHandler.TransfercallRunningFlag);
        }

        [Fact]
        public void TransferStarts_OnlyForAnAnsweredNormalCallOnAnOwnPhone_WithThePermission()
        {
            using (var s = LoggedIn())
            {
                // Waits until the app has seen the event, then renders the screen with "look". No
                // modal may have opened.
                void NoTransferAfter(Func<bool> seen)
                {
                    s.WaitUntil(seen);
                    s.Do("look");
                    Assert.Equal(0, Modals(s));
                }
                var ringing = s.Server.StartCallAsync(Caller, "101").Result;
                // A call that only rings on 101 must not start a transfer.
                NoTransferAfter(() => Phone("101").State == MivonixemState.Speaking);
                s.Server.EndCallAsync(ringing.ID).Wait();

                // An answered call between two other extensions must not start a transfer.
                var others = s.Server.StartCallAsync("104", "106").Result;
                s.Server.AnswerCallAsync(others.ID).Wait();
                NoTransferAfter(() => ((CallEvent)Phone("106").PreviousAsteriskEvent)?.CallType == SpeakingEnum.NormalSpeaking);

                s.Server.JoinQueueAsync("600", "4577777777").Wait();
                // A queue call answered by 101 is QueueSpeaking, not NormalSpeaking, and must not
                // start a transfer.
                s.Server.AnswerQueueCallAsync("600", member: "101").Wait();
                NoTransferAfter(() => ((CallEvent)Phone("101").PreviousAsteriskEvent)?.CallType == SpeakingEnum.QueueSpeaking);

                var mobile = s.Server.StartCallAsync(Caller, "4512345678").Result;
                s.Server.AnswerCallAsync(mobile.ID).Wait();
                s.WaitUntil(() => Top<TransfercallPage>(s));
                // An answered call on the own mobile does open the page, and that mobile becomes
                // the holder phone.
                Assert.Equal("4512345678", RA.L.TransfercallHandler.TransfercallViewModel.HolderPhone.MobileOrExtension);
            }
            using (var bo = new AppSession())
            {
                // The same kind of answered normal call opens nothing for this user.
                bo.LogIn("bo", "bo123");
                var call = bo.Server.StartCallAsync(Caller, "102").Result;
                bo.Server.AnswerCallAsync(call.ID).Wait();
                bo.WaitUntil(() => ((CallEvent)Phone("102").PreviousAsteriskEvent)?.CallType == SpeakingEnum.NormalSpeaking);
                bo.Do("look");
                Assert.Equal(0, Modals(bo));
            }
        }

        /// <summary>
        /// Logs in with optional setup before login and opens the phones-activity page from the
        /// drawer. The caller owns the returned session.
        /// </summary>
        static AppSession ActivityPage(Action before = null)
        {
            var s = LoggedIn(before);
            s.Do("menu");
            s.Do("select " + AppResources.PhonesActivity);
            s.WaitUntil(() => Top<PhonesActivityPage>(s));
            return s;
        }

        [Fact]
        public void PhonesActivity_ShowsLiveEntries_WithFilterFreezeSearchPopupAndReset()
        {
            using var s = ActivityPage(() => Settings.IsPhoneActivityEntryOtherPhoneVisible = true);
            var vm = RA.L.PhonesActivityViewModel;
            s.Do("tap " + AppResources.All);
            // The All filter lists the entries loaded at login, including a DND event.
            Assert.Contains("Erik Eriksen 105 Extension", s.Screen);
            Assert.Contains("DNDOnEvent", s.Screen);

            var call = s.Server.StartCallAsync(Caller, "102", "Karen").Result;
            // Starting the call raises the ringing count to two.
            s.WaitUntil(() => vm.Ringing == 2);
            Assert.Contains($"CallEvent: Ringing  SIP/102_45", s.Screen);
            Assert.Contains($"{AppResources.Unknown}: Karen  {Caller}", s.Screen);

            // Freeze keeps the shown list as it was while the counts go on changing: after the
            // answer the list still shows the earlier entries.
            s.Do("tap Freeze");
            s.Do("tap " + AppResources.All);
            s.Server.AnswerCallAsync(call.ID).Wait();
            s.WaitUntil(() => vm.Ringing == 0 && vm.Speaking == 4);
            Assert.Contains("Erik Eriksen 105 Extension", s.Screen);
            s.Do("tap Freeze");
            // The DND: filter keeps only entries with DND, and a second tap on it leaves an empty
            // list.
            s.Do("tap DND:");
            Assert.Contains("Erik Eriksen 105", s.Screen);
            Assert.DoesNotContain("Bo Berg 102", s.Screen);
            s.Do("tap DND:");
            Assert.Contains("(empty list)", s.Screen);
            s.Do("tap " + AppResources.All);
            Assert.Contains("CallEvent: Speaking  SIP/102_45", s.Screen);

            // The text filter hides entries that do not match. Selecting an entry shows its
            // history, with both the ringing and the speaking events.
            s.Do($"type {AppResources.Filter} Karen");
            Assert.DoesNotContain("Erik Eriksen", s.Screen);
            s.Do("select Bo Berg 102");
            var screen = s.Screen;
            Assert.Contains("Bo Berg - 102", screen);
            Assert.Contains("CallEvent: Ringing", screen);
            Assert.Contains("CallEvent: Speaking", screen);

            var before = RA.L.AsteriskConnectionManager;
            s.Do("tap Reset connection");
            s.Do("answer " + AppResources.Yes);
            // After confirming the reset, the connection manager is a new instance. The test waits
            // for it to finish loading and clear the busy marker.
            s.WaitUntil(() => RA.L.AsteriskConnectionManager != before && RA.L.AsteriskEventsHandler.IsDataLoadCompleted && !s.Screen.Contains("[busy]"));
            // Only one Asterisk subscription may remain after the reset. The list holds eleven
            // entries, one more than at login.
            s.WaitUntil(() => s.Server.Sockets.SubscribedCount(SocketKind.Asterisk) == 1 && vm.All == 11);
        }

        [Fact]
        public void PhonesActivity_CountsEachKindOfEvent_AndNeedsTheSettingAndThePermission()
        {
            using (var s = ActivityPage())
            {
                var vm = RA.L.PhonesActivityViewModel;
                // Ten entries are loaded at login. The tuple fixes the count for each kind among
                // those ten.
                s.WaitUntil(() => vm.All == 10);
                var counts = (vm.Unknown, vm.Online, vm.Offline, vm.DND, vm.Pause, vm.Speaking);
                Assert.Equal((1, 6, 1, 1, 0, 2), counts);

                s.Server.SetPhoneFlagAsync("104", "dnd", true).Wait();
                s.Server.SetPhoneFlagAsync("108", "pause", true).Wait();
                s.Server.SetPhoneFlagAsync("100", "peer", false).Wait();
                s.Server.JoinQueueAsync("600", "106").Wait();
                // Each flag change on the server adds to its counter. Clearing the peer flag on
                // 100 counts as offline, and a queue join counts as joining.
                s.WaitUntil(() => vm.DND == 2 && vm.Pause == 1 && vm.Offline == 2 && vm.QueueJoining == 1);
                s.Server.AnswerQueueCallAsync("600", member: "102").Wait();
                // Answering the queue call moves it from joining to queue speaking.
                s.WaitUntil(() => vm.QueueJoining == 0 && vm.QueueSpeaking == 2);
            }
            using (var s = LoggedIn(() => Settings.IsPhonesActivityEnabled = false))
            {
                s.Do("menu");
                // With the setting off before login, the drawer has no phones-activity entry and
                // no events are collected.
                Assert.DoesNotContain(AppResources.PhonesActivity, s.Screen);
                Assert.Equal(0, s.Run(() => RA.L.PhonesActivityViewModel.Collection.Count));
            }
            using (var bo = new AppSession())
            {
                bo.LogIn("bo", "bo123");
                bo.Do("menu");
                // This user's drawer has no phones-activity entry either, even with the setting
                // left as it is.
                Assert.DoesNotContain(AppResources.PhonesActivity, bo.Screen);
            }
        }
    }
}
