/*
 * Holds one voicemail entry's data and bindable row state, formats its times for display, and
 * builds the commands that act on it. Every command reads ParentViewModel when it runs, so that
 * must be set before any of them runs, and InitializeCommands must run before the commands are
 * bound. Opening a row downloads the audio once. The play, drag and speaker commands keep
 * PlayingTime and the parent's AudioPlayList player for this ID in step.
 */
using System;
using System.IO;
using System.Windows.Input;
using WELVANOR.Core.Services.Audio;
using WELVANOR.Helpers;
using WELVANOR.Resx;
using WELVANOR.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace WELVANOR.Models
{
    /// <summary>
    /// One voice message with its row modes (normal, player, edit) and its playback commands,
    /// which act through the parent view model's play list.
    /// </summary>
    public class VoiceMessage : BaseModel
    {
        /// <summary>
        /// wasplayingbeforedrag carries, from the start of a slider drag to its end, whether
        /// playback should resume afterwards.
        /// </summary>
        bool unread, isnotvalid, iseditmode, isplayermode, isselected, isplaying, isfiledownloaded, usemainspeaker, wasplayingbeforedrag;
        double playingtime;

        public string ID { get; set; }
        public string CallerID_Name { get; set; }
        public string CallerID_Number { get; set; }
        public DateTime Time { get; set; }
        /// <summary>
        /// Length in seconds.
        /// </summary>
        public int Duration { get; set; }

        public bool UnRead { get => unread; set => SetProperty(ref unread, value); }
        public bool IsNotValid { get => isnotvalid; set => SetProperty(ref isnotvalid, value); }
        public bool IsEditMode { get => iseditmode; set => SetProperty(ref iseditmode, value); }
        public bool IsPlayerMode { get => isplayermode; set => SetProperty(ref isplayermode, value); }
        public bool IsSelected { get => isselected; set => SetProperty(ref isselected, value); }
        public bool IsPlaying { get => isplaying; set => SetProperty(ref isplaying, value); }
        public bool UseMainSpeaker { get => usemainspeaker; set => SetProperty(ref usemainspeaker, value); }

        /// <summary>
        /// True once the audio file has been fetched, so it is not downloaded again.
        /// </summary>
        public bool IsFileDownloaded
        {
            get => isfiledownloaded;
            set
            {
                // The bool SetProperty returns gates the extra notification, so IsDownloaded,
                // which only mirrors this flag, refreshes its bindings exactly when the flag
                // changes.
                if (SetProperty(ref isfiledownloaded, value))
                    RaisePropertyChanged(nameof(IsDownloaded));
            }
        }
        public bool IsDownloaded => IsFileDownloaded;

        public double PlayingTime
        {
            get => playingtime;
            set
            {
                // FormattedPlayingTime is computed from this value, so it is notified with it.
                if (SetProperty(ref playingtime, value))
                    RaisePropertyChanged(nameof(FormattedPlayingTime));
            }
        }
        /// <summary>
        /// The slider's range is the message length in seconds, so PlayingTime and slider values
        /// are seconds too.
        /// </summary>
        public double SliderMaximumValue => Duration;

        /// <summary>
        /// A message from today shows only its time; an older one shows date and time, both in the
        /// formats kept in Settings.
        /// </summary>
        public string FormattedTime => Time.ToString(Time.Date == DateTime.Today ? Settings.TimeFormat : $"{Settings.DateFormat} {Settings.TimeFormat}");
        public string FromattedDuration => FormatSeconds(Duration);
        public string FormattedPlayingTime => FormatSeconds(PlayingTime);

        public VoicemailViewModel ParentViewModel { get; set; }

        public ICommand IsEditSelectedCommand { get; private set; }
        public ICommand OnSelectionCommand { get; private set; }
        public ICommand PlayPauseCommand { get; private set; }
        public ICommand StartDragAudioPositionCommand { get; private set; }
        public ICommand StopDragAudioPositionCommand { get; private set; }
        public ICommand SpeakerCommand { get; private set; }
        public ICommand CallbackCommand { get; private set; }
        public ICommand DeleteCommand { get; private set; }

        /// <summary>
        /// Negative input is clamped to zero before formatting, so -3 gives "0:00" and 75 gives
        /// "1:15".
        /// </summary>
        static string FormatSeconds(double seconds) => TimeSpan.FromSeconds(Math.Max(0, seconds)).ToString(@"m\:ss");

        /// <summary>
        /// The local file the message's audio is kept in.
        /// </summary>
        public static string GetFileName(string id)
        {
            var folder = Path.Combine(FileSystem.AppDataDirectory, "voicemail");
            // CreateDirectory does nothing when the folder exists, so every call can rely on the
            // folder being present before a file is written there.
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, $"{id}.mp3");
        }

        OutputSpeakerType Speaker => UseMainSpeaker ? OutputSpeakerType.Main : OutputSpeakerType.EarSpeaker;

        public void InitializeCommands()
        {
            IsEditSelectedCommand = new Command(() =>
            {
                IsSelected = !IsSelected;
                // The parent recomputes whether share and delete apply after the selection
                // changes.
                ParentViewModel.RefreshSahreAndDeleteAvailability();
            });

            // Opens this message's player row; the audio is fetched the first time.
            OnSelectionCommand = new Command(async () =>
            {
                if (IsNotValid)
                    return;
                // Every other row returns to its default mode first, so only this row is left in
                // player mode.
                ParentViewModel.ResetAllToDefaultMode();
                IsPlayerMode = true;
                ParentViewModel.Refresh();
                // After a failed download the flag stays false, so opening the row again retries
                // the download.
                if (!IsFileDownloaded)
                {
                    var response = await new DownloadVoiceMessageREST(ParentViewModel.VoicemailBox, this).Request();
                    if (response.IsSuccessDataRetrieved)
                        IsFileDownloaded = true;
                    else
                        await ParentViewModel.DisplayAlert(AppResources.UnknownAction, response.ExtraMessage, AppResources.Ok);
                }
            });

            // Playing stops the other messages; a message played to its end starts again.
            PlayPauseCommand = new Command(async () =>
            {
                var playList = ParentViewModel.AudioPlayList;
                if (IsPlaying)
                {
                    await playList.Pause(ID);
                    return;
                }
                // A message that was played to its end restarts from zero, e.g. Duration 30 with
                // PlayingTime 30 plays from 0.
                if (PlayingTime >= SliderMaximumValue)
                    PlayingTime = 0;
                // The other players stop before this one starts, so only one message plays at a
                // time.
                await playList.TerminateAllPlayersExceptThis(ID);
                await playList.Play(ID, new AudioSettingContext(Speaker, PlayingTime));
            });

            StartDragAudioPositionCommand = new Command(async () =>
            {
                wasplayingbeforedrag = IsPlaying;
                // Playback is paused while the thumb is dragged, so the player does not move the
                // position during the drag.
                if (IsPlaying)
                    await ParentViewModel.AudioPlayList.Pause(ID);
            });

            StopDragAudioPositionCommand = new Command<object>(async value =>
            {
                // The command parameter is the slider's final position; the player seeks to it
                // before any resume.
                PlayingTime = Convert.ToDouble(value);
                await ParentViewModel.AudioPlayList.Seek(ID, PlayingTime);
                if (wasplayingbeforedrag)
                    await ParentViewModel.AudioPlayList.Play(ID, new AudioSettingContext(Speaker, PlayingTime));
            });

            SpeakerCommand = new Command(async () =>
            {
                // The flag is toggled first, so Speaker already names the new output when it is
                // passed to the player.
                UseMainSpeaker = !UseMainSpeaker;
                await ParentViewModel.AudioPlayList.ChangeSpeaker(ID, Speaker);
            });

            CallbackCommand = new Command(async () => await RA.L.OutgoingCallerIDViewModel.PlacePhoneCall(CallerID_Number));

            // Deletes this message alone through the list's delete.
            DeleteCommand = new Command(() =>
            {
                // Only this message is left selected, so the parent's delete removes it alone; any
                // earlier selection is cleared.
                ParentViewModel.Collection.ForEach(x => x.IsSelected = x == this);
                ParentViewModel.DeleteCommand.Execute(null);
            });
        }
    }
}
