/*
 * Runs voicemail, play-list, call-back, share, delete and group SMS flows in a logged-in app
 * against the server's seeded mailbox for 101. Most steps type screen commands and then read back
 * the view model on the UI thread, the server's state under its lock, and the lines the device
 * reports. Commands given while a message plays or is paused go through Now, because Do's wait for
 * the UI thread to go quiet would not finish then. Device lines are cleared with Take before a
 * step whose output is checked.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using LightInject;
using WELVANOR.Core.Services.Audio;
using WELVANOR.Core.Services.Audio.PlayList;
using WELVANOR.Core.Services.Audio.PlayList.Factories;
using WELVANOR.Host;
using WELVANOR.Models;
using WELVANOR.Resx;
using WELVANOR.Server;
using WELVANOR.ViewModels;
using WELVANOR.Views;
using Xunit;

namespace WELVANOR.Tests
{
    /// <summary>
    /// The seeded mailbox for 101 holds Karen Kjaer (42 s, new), Ole Olsen (17 s, new) and
    /// 4533333333 (old), as the list and length assertions show.
    /// </summary>
    public class VoicemailTests
    {
        /// <summary>
        /// The page's view model is caught inside the wait. It counts as ready only once its
        /// AudioPlayList is set, since the player tests need it.
        /// </summary>
        static VoicemailViewModel OpenVoicemail(AppSession session)
        {
            session.Do("menu");
            session.Do($"tap {AppResources.Voicemail}");
            VoicemailViewModel vm = null;
            session.WaitUntil(() => (vm = (HostApp.Navigation.ModalStack.LastOrDefault() as VoicemailPage)?.BindingContext as VoicemailViewModel)?.AudioPlayList != null);
            return vm;
        }

        /// <summary>
        /// Reads the collection on the UI thread and returns the first message from that caller.
        /// </summary>
        static VoiceMessage Message(AppSession session, VoicemailViewModel vm, string number) =>
            session.Run(() => vm.Collection.First(m => m.CallerID_Number == number));

        /// <summary>A screen command without waiting for the UI thread to go quiet (the play list's
        /// position timer keeps it busy while a message is playing or paused).</summary>
        static void Now(AppSession session, string command) => session.Run(() => Screen.Execute(session.Host, command));

        /// <summary>
        /// Tapping a row opens its player at 0 of 17 seconds, and play waits for the download. f04b
        /// is play and f04c pause, and a paused position must not move over 300 ms.
        /// </summary>
        [Fact]
        public void Play_OpensThePlayerRow_PlaysPausesSeeksSwitchesSpeakerAndStopsAtTheEnd()
        {
            using var session = new AppSession();
            session.LogIn();
            var vm = OpenVoicemail(session);
            var ole = Message(session, vm, "4587654321");

            session.Do("tap 4587654321");
            Assert.Contains("[slider _slider_AudioPosition: 0 of 17]", session.Screen);
            session.WaitUntil(() => ole.IsDownloaded);

            Now(session, "tap [icon f04b]");
            session.WaitUntil(() => ole.IsPlaying && ole.PlayingTime >= 0.3);
            Assert.Contains("[icon f04c]", session.Screen);

            Now(session, "tap [icon f04c]");
            session.WaitUntil(() => !ole.IsPlaying);
            var paused = session.Run(() => ole.PlayingTime);
            Thread.Sleep(300);
            Assert.Equal(paused, session.Run(() => ole.PlayingTime));

            Now(session, $"tap {AppResources.Speaker}");
            session.WaitUntil(() => ole.UseMainSpeaker);
            // Seeking to 16 leaves 1 s, so playing to the end finishes within the 5 s wait. Take
            // beforehand clears earlier lines, so the device lines checked afterwards come only
            // from that last play and show the speaker and start position.
            Now(session, "type _slider_AudioPosition 16");
            Assert.Contains("[slider _slider_AudioPosition: 16 of 17]", session.Screen);
            HostApp.Device.Take();

            Now(session, "tap [icon f04b]");
            session.WaitUntil(() => ole.IsPlaying);
            session.WaitUntil(() => !ole.IsPlaying, 5);
            Assert.Contains("0:17 | [slider _slider_AudioPosition: 17 of 17]", session.Screen);
            var device = HostApp.Device.Take();
            Assert.Contains("audio: playing on the loudspeaker from 16.0 s of 17.0 s", device);
            Assert.Contains("audio: played to the end", device);
        }

        /// <summary>Waits until the device stand-in has told a line that starts with the prefix.</summary>
        static string WaitForDevice(AppSession session, string prefix)
        {
            // Lines are collected across polls because each Take hands back only new lines, and a
            // match seen once must still be found after the wait ends.
            var told = new List<string>();
            session.WaitUntil(() => { told.AddRange(HostApp.Device.Take()); return told.Any(l => l.StartsWith(prefix)); });
            return told.First(l => l.StartsWith(prefix));
        }

        /// <summary>
        /// The header counts new and old messages, and the rows are numbered newest first. A ●
        /// marks the new ones, so the third (old) row has none, and no row carries the error text.
        /// </summary>
        [Fact]
        public void List_ShowsTheCountsAndTheMessagesNewestFirstWithNewOnesMarked()
        {
            using var session = new AppSession();
            session.LogIn();
            OpenVoicemail(session);

            var screen = session.Screen;
            Assert.Contains($"2 {AppResources.New}, 1 {AppResources.OldMessage}", screen);
            Assert.Contains("1) ● | 4522222222 | 10:41 | Karen Kjaer | 0:42", screen);
            Assert.Contains("2) ● | 4587654321 | 08:12 | Ole Olsen | 0:17", screen);
            Assert.Contains("3) 4533333333 |", screen);
            Assert.DoesNotContain(VoicemailViewModel.VoicemailItemErrorText, screen);
        }

        /// <summary>
        /// Bo is given the voicemail function on the server before login but has no mailbox.
        /// Opening voicemail says it is not activated, and going back leaves the voicemail page
        /// showing no data.
        /// </summary>
        [Fact]
        public void List_UserWithoutAMailbox_IsToldVoicemailIsNotActivated()
        {
            using var session = new AppSession();
            lock (session.Server.State.Sync)
                session.Server.State.FindUser("bo").Functions.Add("MobilCommunicator.Voicemail");
            session.LogIn("bo", "bo123");

            session.Do("menu");
            session.Do($"tap {AppResources.Voicemail}");
            session.WaitForScreen(AppResources.VoicemailNotActivated);
            session.Do("back");
            session.WaitForScreen(AppResources.NoAvailableData);
            Assert.Contains("==== " + AppResources.Voicemail, session.Screen);
        }

        /// <summary>
        /// Adds an old message today at 11:00 and a new one without an ID from yesterday. The list
        /// must order by time regardless of new or old: the 11:00 one comes first and the one
        /// without an ID falls between today's and 4533333333.
        /// </summary>
        [Fact]
        public void List_OrdersByTimeAcrossNewAndOld_MarksOnlyNewOnes_AndKeepsAMessageWithoutIdOutOfPlay()
        {
            using var session = new AppSession();
            lock (session.Server.State.Sync)
            {
                var box = session.Server.State.FindMailbox("101");
                box.Messages.Add(new VoiceMessageInfo { ID = "1700000009-9", CallerID_Number = "4544444444", Time = DateTime.Today.AddHours(11), Duration = 5, New = false });
                box.Messages.Add(new VoiceMessageInfo { ID = null, CallerID_Number = "4555555555", Time = DateTime.Today.AddDays(-1), Duration = 3, New = true });
            }
            session.LogIn();
            var vm = OpenVoicemail(session);

            var messages = session.Run(() => vm.Collection.Select(m => (m.CallerID_Number, m.UnRead, m.IsNotValid)).ToList());
            Assert.Equal(new[]
            {
                ("4544444444", false, false), ("4522222222", true, false), ("4587654321", true, false),
                ("4555555555", true, true), ("4533333333", false, false),
            }, messages);
            // The message without an ID still counts as new (3 new, 2 old), but its row carries
            // the error text, and tapping it opens no player while a valid row opens one at 0 of
            // 5.
            var screen = session.Screen;
            Assert.Contains($"3 {AppResources.New}, 2 {AppResources.OldMessages}", screen);
            Assert.Contains("4) ● | 4555555555 |", screen);
            Assert.Contains(VoicemailViewModel.VoicemailItemErrorText, screen.Split('\n').Single(l => l.Contains("4555555555")));

            session.Do("tap 4555555555");
            Assert.DoesNotContain("[slider", session.Screen);
            session.Do("tap 4544444444");
            Assert.Contains("[slider _slider_AudioPosition: 0 of 5]", session.Screen);
        }

        /// <summary>
        /// Builds a play list through the app's own factory on the UI thread from two 3-second
        /// WAVs. The lock guards the state list because the event can fire from another thread.
        /// </summary>
        [Fact]
        public void PlayList_OnTheStandInPlayer_PlaysPausesSeeksAndOutlivesRemovingANeverPlayedItemAndCommandsForIt()
        {
            using var session = new AppSession();
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "welvanor-playlist-" + Environment.ProcessId)).FullName;
            File.WriteAllBytes(Path.Combine(folder, "a.wav"), StandInServer.Wav(3));
            File.WriteAllBytes(Path.Combine(folder, "b.wav"), StandInServer.Wav(3));
            var list = session.Run(() => App.Services.GetInstance<IAudioPlayListFactory>().Create(new List<AudioItem>
            {
                new AudioItem("a", Path.Combine(folder, "a.wav")), new AudioItem("b", Path.Combine(folder, "b.wav")),
            }));
            var states = new List<AudioPlaybackState>();
            list.AudioStateChanged += (s, e) => { lock (states) states.Add(e.NewState); };
            bool Saw(AudioPlaybackState state) { lock (states) return states.Contains(state); }

            // Commands for "b" before it has ever played, including removing it, must not throw
            // and must not raise a state change. The final state list proves the second.
            list.ChangeSpeaker("b", OutputSpeakerType.Main).Wait();
            list.Seek("b", 1).Wait();
            list.RemoveAudioItem("b").Wait();
            list.Pause("b").Wait();
            list.Play("a", new AudioSettingContext(OutputSpeakerType.Main, 0)).Wait();
            list.Seek("a", 1).Wait();
            // Seeking to 1 s during play, the position then passes 1.3 s, and while paused it must
            // hold for 300 ms.
            session.WaitUntil(() => list.IsPlaying && list.GetPosition("a") >= 1.3);

            list.Pause("a").Wait();
            session.WaitUntil(() => Saw(AudioPlaybackState.Paused));
            var paused = list.GetPosition("a");
            Thread.Sleep(300);
            Assert.Equal(paused, list.GetPosition("a"));

            // A seek while paused sets the position exactly, and from 2.5 s the remaining 0.5 s
            // stops playback within the 3 s wait. The exact sequence Playing, Paused, Playing,
            // Stopped shows that seeks and the earlier commands for "b" added no states, and the
            // removed item's position can no longer be asked for.
            list.Seek("a", 2.5).Wait();
            session.WaitUntil(() => list.GetPosition("a") == 2.5);
            list.Play("a", new AudioSettingContext(OutputSpeakerType.Main, 0)).Wait();
            session.WaitUntil(() => Saw(AudioPlaybackState.Stopped), 3);
            Assert.Equal(new[] { AudioPlaybackState.Playing, AudioPlaybackState.Paused, AudioPlaybackState.Playing, AudioPlaybackState.Stopped }, states);
            Assert.Throws<KeyNotFoundException>(() => { list.GetPosition("b"); });
            list.TerminateSelf().Wait();
        }

        /// <summary>
        /// Call back asks for the outgoing caller ID. The choice holding 4570000600 is answered,
        /// and then the device dials the caller and the server keeps that caller ID.
        /// </summary>
        [Fact]
        public void CallBack_FromAMessage_GoesThroughTheCallerIdChoiceToTheDialer()
        {
            using var session = new AppSession();
            session.LogIn();
            OpenVoicemail(session);
            session.Do("tap 4587654321");
            HostApp.Device.Take();

            session.Do($"tap {AppResources.Callback}");
            session.WaitForScreen(AppResources.ChooseOutgoingCallerID);
            session.Do("answer " + session.Run(() => HostApp.Dialogs[0].Choices.First(c => c.Contains("4570000600"))));

            Assert.Equal("dialing 4587654321", WaitForDevice(session, "dialing"));
            lock (session.Server.State.Sync)
                Assert.Contains("4570000600", session.Server.State.OutGoingCallerIds.Values);
        }

        /// <summary>
        /// f044 turns on selection and f1db selects the first message, Karen's. Her message is
        /// first taken off the server so the download fails: an OK dialog appears, Share comes
        /// back, and no share line is told and no file is written.
        /// </summary>
        [Fact]
        public void Share_OneSelectedMessage_HandsTheDownloadedFileToTheShareSheet()
        {
            using var session = new AppSession();
            session.LogIn();
            var vm = OpenVoicemail(session);
            session.Do("tap [icon f044]");
            session.Do("tap [icon f1db]");
            Assert.True(session.Run(() => vm.IsShareEnabled));
            HostApp.Device.Take();
            var file = VoiceMessage.GetFileName("1700000002-2");

            var messages = session.Server.State.FindMailbox("101").Messages;
            var karen = messages.Single(m => m.ID == "1700000002-2");
            lock (session.Server.State.Sync)
                messages.Remove(karen);
            session.Do("tap Share");
            session.WaitUntil(() => { lock (HostApp.Dialogs) return HostApp.Dialogs.Count > 0; });
            session.Do($"answer {AppResources.Ok}");
            session.WaitUntil(() => vm.IsShareEnabled);
            Assert.DoesNotContain(HostApp.Device.Take(), l => l.StartsWith("share"));
            Assert.False(File.Exists(file));
            lock (session.Server.State.Sync)
                messages.Add(karen);

            // With the message restored, sharing hands over the downloaded file. Its size is a
            // 44-byte header plus 16000 bytes a second, so 44 + 42 × 16000 = 672044 bytes, and its
            // bytes equal the server's 42-second WAV.
            session.Do("tap Share");
            Assert.Equal($"share \"Karen Kjaer\": {file} (audio/mpeg, {44 + 42 * 16000} bytes)", WaitForDevice(session, "share"));
            Assert.Equal(StandInServer.Wav(42), File.ReadAllBytes(file));
        }

        /// <summary>
        /// Selects the first two messages and deletes them. One toast names both, a line each, and
        /// no second toast follows once the list is down to one.
        /// </summary>
        [Fact]
        public void Delete_SelectedMessages_LeaveTheListAndTheServer_TheCountsFollowAndAToastSaysSo()
        {
            using var session = new AppSession();
            session.LogIn();
            var vm = OpenVoicemail(session);
            session.Do("tap [icon f044]");
            session.Do("tap [icon f1db]");
            session.Do("tap [icon f1db]");
            HostApp.Device.Take();

            session.Do("tap Delete");

            Assert.Equal($"toast: Karen Kjaer - 4522222222 {AppResources.HasBeenRemovedSuccessfully}\nOle Olsen - 4587654321 {AppResources.HasBeenRemovedSuccessfully}\n",
                WaitForDevice(session, "toast"));
            session.WaitUntil(() => vm.Collection.Count == 1);
            Assert.DoesNotContain(HostApp.Device.Take(), l => l.StartsWith("toast"));
            // The server keeps only the old message, and after leaving selection mode the counts
            // and the single numbered row follow. Playing the remaining message checks that the
            // player still works after the removals.
            lock (session.Server.State.Sync)
                Assert.Equal(new[] { "1700000003-3" }, session.Server.State.FindMailbox("101").Messages.Select(m => m.ID));
            session.Do("tap [icon f044]");
            var screen = session.Screen;
            Assert.Contains($"0 {AppResources.New}, 1 {AppResources.OldMessage}", screen);
            Assert.Contains("1) 4533333333 |", screen);
            Assert.DoesNotContain("2)", screen);

            session.Do("tap 4533333333");
            session.WaitUntil(() => vm.Collection[0].IsDownloaded);
            Now(session, "tap [icon f04b]");
            session.WaitUntil(() => vm.Collection[0].IsPlaying);
        }

        /// <summary>
        /// Each send taps f0e6 and waits until the group is no longer busy. Bo alone gives one
        /// number; the first Select all leaves none selected and the second selects both, as the
        /// three expected device lines show.
        /// </summary>
        [Fact]
        public void GroupSms_SendsToExactlyTheSelectedNumbers()
        {
            using var session = new AppSession();
            session.LogIn();
            session.Do("menu");
            session.Do($"tap {AppResources.GroupsSMS}");
            Assert.Contains("Head Office - Sales", session.Screen);

            session.Do("select Head Office - Sales");
            var group = session.Run(() => (GroupSMSViewModel)HostApp.Navigation.ModalStack.Last().BindingContext);
            Assert.Equal("Head Office - Sales", group.Name);
            HostApp.Device.Take();
            void Send()
            {
                session.Do("tap [icon f0e6]");
                session.WaitUntil(() => !group.IsBusy);
            }

            session.Do("select Bo Berg");
            Send();
            session.Do($"tap {AppResources.SelectAll}");
            Send();
            session.Do($"tap {AppResources.SelectAll}");
            Send();
            Assert.Equal(new[] { "sms to 4566778899", "sms to ", "sms to 4522334455, 4566778899" }, HostApp.Device.Take());

            // Opening the same group again must give back the very same view model object.
            session.Do("back");
            session.Do("select Head Office - Sales");
            Assert.Same(group, session.Run(() => HostApp.Navigation.ModalStack.Last().BindingContext));
        }
    }
}
