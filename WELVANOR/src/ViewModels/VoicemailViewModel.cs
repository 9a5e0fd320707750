/*
 * The constructor wires the commands and posts Init. Init reads the voicemail box, then its inbox
 * and old messages, and builds an audio play list from the messages that have an ID. Play list
 * events are matched back to messages by ID to update IsPlaying and PlayingTime. The number of
 * selected messages in Collection decides whether share and delete are enabled. BackCommand
 * unsubscribes from the play list and terminates it.
 */
using static WELVANOR.RA;
using WELVANOR.Core.Services.Audio.PlayList;
using WELVANOR.Core.Services.Audio.PlayList.Events;
using WELVANOR.Core.Services.Audio.PlayList.Factories;
using WELVANOR.ExtendedControls;
using WELVANOR.Helpers;
using WELVANOR.Models;
using WELVANOR.Resx;
using WELVANOR.Services;
using WELVANOR.ViewModels.Voicemail;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace WELVANOR.ViewModels
{
    /// <summary>
    /// Screen model for the voicemail box: loads the box and its messages on the UI thread right
    /// after construction, keeps them newest first and drives playback, sharing and deletion.
    /// </summary>
    public class VoicemailViewModel : BaseViewModel
    {
        /// <summary>
        /// Fallback value This is used when a voicemail messaged can no longer be fetched from the server, but somehow available in the phone's logw
        /// </summary>
        public static string VoicemailItemErrorText { get; set; } = AppResources.Voicemail_MessageIsUnavailable;
        /// <summary>
        /// Kept only so that Init can create the play list once the messages are known.
        /// </summary>
        private IAudioPlayListFactory _audioPlayListFactory;
        private string headertext;
        private IEnumerable itemssource;
        private bool iseditenabled;
        private bool isshareenabled;
        private bool isdeleteenabled;
        private bool noavailabledata;
        private Color backgroundcolor;

        public VoicemailViewModel(IAudioPlayListFactory audioPlayListFactory)
        {
            _audioPlayListFactory = audioPlayListFactory;
            Collection = new VoiceMessageListViewModel();
            BackgroundColor = C.BackgroundColor;

            // TerminateThis checks for a play list because AudioPlayList stays null until Init
            // reaches its end.
            BackCommand = new Command(() =>
            {
                Commands.AutoHideSideDrawerCommand.Execute(this);
                TerminateThis();
                return;
            });

            // Toggles edit mode on every message. The sender is cast to LabelButton, so this
            // command must be bound from one. Red marks edit mode and C.IconColor restores the
            // normal look.
            EditCommand = new Command<object>(sender =>
            {
                IsEditEnabled = !IsEditEnabled;
                Collection.ForEach(x => x.IsEditMode = IsEditEnabled);

                var button = (LabelButton)sender;
                if (IsEditEnabled)
                    button.TextColor = Color.Red;
                else
                    button.TextColor = C.IconColor;

                // Refresh recomputes share and delete availability and reassigns ItemsSource after
                // the mode change.
                Refresh();
            });

            // Clear selected item of message
            ItemTappedCommand = new Command<object>(sender =>
            {
                ((ListView)sender).SelectedItem = null;
                return;
            });

            // Only the first selected message is shared, which matches share being enabled for
            // exactly one selection.
            ShareCommand = new Command(async () =>
            {
                IsBusy = true;
                IsShareEnabled = false;

                var selectedMessage = Collection.FirstOrDefault(x => x.IsSelected);
                if (selectedMessage == null) { return; }

                // The file is downloaded only when IsFileDownloaded is false, i.e. it has not been
                // fetched yet.
                if (!selectedMessage.IsFileDownloaded)
                {
                    // A successful download sets IsFileDownloaded, so later shares of the same
                    // message skip the request. A failure shows the server's text, restores the
                    // busy and button state and stops.
                    var action = new DownloadVoiceMessageREST(VoicemailBox, selectedMessage);
                    var response = await action.Request();
                    if (response.IsSuccessDataRetrieved)
                        selectedMessage.IsFileDownloaded = true;
                    else
                    {
                        await DisplayAlert(AppResources.UnknownAction, response.ExtraMessage, AppResources.Ok);
                        IsShareEnabled = true;
                        IsBusy = false;
                        RefreshSahreAndDeleteAvailability();
                        return;
                    }
                }
                
                // Turns on the named Xamarin.Essentials experimental features before the share
                // file request below is made.
                ExperimentalFeatures.Enable(
                    "EmailAttachments_Experimental",
                    "ShareFileRequest_Experimental"
                    );
                string mediaType = "audio/mpeg";
                // GetFileName(ID) is the same name used for the play list items in Init, so the
                // shared file is the one downloaded or played. The caller name is used as the
                // share title.
                var shareFile = new Xamarin.Essentials.ShareFile(VoiceMessage.GetFileName(selectedMessage.ID), mediaType);
                await Share.RequestAsync(new ShareFileRequest(selectedMessage.CallerID_Name, shareFile));
                IsShareEnabled = true;
                IsBusy = false;
                RefreshSahreAndDeleteAvailability();
            });

            // Deletes the selected messages one request at a time. A message whose request fails
            // stays in Collection and in the play list.
            DeleteCommand = new Command(async () =>
            {
                IsBusy = true;
                IsDeleteEnabled = false;

                var selectedMessages = Collection.FindAll(x => x.IsSelected);

                if (selectedMessages == null || selectedMessages.Count == 0) { return; }

                string msg = string.Empty;
                string errorMsg = string.Empty;
                foreach (var message in selectedMessages)
                {
                    var action = new DeleteVoiceMessageREST(VoicemailBox, message);
                    var response = await action.Request();
                    if (response.IsSuccessDataRetrieved)
                    {
                        // The audio item is removed before the message leaves Collection, so no
                        // play list entry is left for a message that is no longer listed.
                        await AudioPlayList.RemoveAudioItem(message.ID);
                        Collection.Remove(message);
                        // Texts pile up line by line. For example, two successes returning "A" and
                        // "B" give "A\nB\n".
                        msg = msg + response.ExtraMessage + "\n";
                    }
                    else
                        errorMsg = errorMsg + response.ExtraMessage + "\n";
                }

                // msg and errorMsg gather every message's text, shown once after the last request.
                if (!string.IsNullOrEmpty(msg))
                    RA.T.Show(msg);

                // Failures are shown together in one alert, after the success texts have gone to
                // RA.T.Show.
                if (!string.IsNullOrEmpty(errorMsg))
                    await DisplayAlert(AppResources.UnknownAction, errorMsg, AppResources.Ok);

                IsBusy = false;
                IsDeleteEnabled = true;
                // The header is recomputed from the UnRead flags of the remaining messages, so
                // deleted messages drop out of both counts.
                Refresh();
                RefreshHeaderText();
            });

            // Init is posted to the UI thread (it shows alerts and sets bound properties), so the
            // constructor returns at once.
            Device.BeginInvokeOnMainThread(async () =>
            {
                // Any exception thrown by Init lands in the catch below, which puts the screen
                // into the no-data state.
                try
                {
                    await Init();
                    IsBusy = false;
                }
                catch (Exception ex)
                {
                    // The alert is delayed by one second and then shown on the main thread. The
                    // no-data state, the log entry and IsBusy are set only after the alert
                    // completes.
                    Device.StartTimer(TimeSpan.FromMilliseconds(1000), () =>
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await DisplayAlert(AppResources.Error, AppResources.Voicemail_Unavailable, AppResources.Ok).ContinueWith((t) =>
                            {
                                BackgroundColor = C.LightTernaryTextColor;
                                NoAvailableData = true;
                                LogHelper.I.Error(ex.Message, ex);
                                IsBusy = false;
                            }).ConfigureAwait(false);
                        });
                        // Returning false stops the Xamarin.Forms timer, so the alert is shown
                        // once.
                        return false;
                    });
                }
            });

        }

        /// <summary>
        /// Stays null if Init throws before creating it.
        /// </summary>
        public IAudioPlayList AudioPlayList { get; private set; }
        /// <summary>
        /// Init replaces this with a new sorted instance, so references taken before Init finishes
        /// point to the unsorted, empty list.
        /// </summary>
        public VoiceMessageListViewModel Collection { get; set; }
        public VoicemailBox VoicemailBox { get; set; }
        public ICommand BackCommand { get; set; }
        public ICommand EditCommand { get; set; }
        public ICommand ItemTappedCommand { get; set; }
        public ICommand ShareCommand { get; set; }
        public ICommand DeleteCommand { get; set; }

        public string HeaderText
        {
            get { return headertext; }
            set { SetProperty(ref headertext, value); }
        }

        /// <summary>
        /// Holds Collection itself after Init. After Refresh it holds a sorted query over
        /// Collection, evaluated each time it is enumerated.
        /// </summary>
        public IEnumerable ItemsSource
        {
            get { return itemssource; }
            set { SetProperty(ref itemssource, value); }
        }

        public bool IsEditEnabled
        {
            get { return iseditenabled; }
            set { SetProperty(ref iseditenabled, value); }
        }

        public bool IsShareEnabled
        {
            get { return isshareenabled; }
            set { SetProperty(ref isshareenabled, value); }
        }

        public bool IsDeleteEnabled
        {
            get { return isdeleteenabled; }
            set { SetProperty(ref isdeleteenabled, value); }
        }

        public bool NoAvailableData
        {
            get { return noavailabledata; }
            set { SetProperty(ref noavailabledata, value); }
        }

        public Color BackgroundColor
        {
            get { return backgroundcolor; }
            set { SetProperty(ref backgroundcolor, value); }
        }

        /// <summary>
        /// Branches in order: no box model means voicemail is not activated, even if the request
        /// succeeded. Otherwise a successful request loads the messages, a 404 sets the no-data
        /// state without an alert, and any other failure shows the exception text. The play list is
        /// built on every path that does not throw, possibly with no items.
        /// </summary>
        public async Task Init()
        {
            IsBusy = true;

            var action = new VoicemailBoxREST();
            var response = await action.RequestAsync(HttpMethodType.Get, null, null);
            if (action.DataModel == null)
            {
                await DisplayAlert(AppResources.Warning, AppResources.VoicemailNotActivated, AppResources.Ok);
                NoAvailableData = true;
                BackgroundColor = C.LightTernaryTextColor;
            }
            else if (response.IsSuccessDataRetrieved)
            {
                VoicemailBox = action.DataModel;
                HeaderText = GetHeaderText(VoicemailBox.NewMessages, VoicemailBox.OldMessages);

                var messages = new VoiceMessageOverviewREST(VoicemailBox);
                var _response = await messages.RequestAsync(HttpMethodType.Get, null, null);
                if (_response.IsSuccessDataRetrieved)
                {
                    var inboxMessages = messages.DataModel?.Inbox;
                    // Only inbox messages are flagged unread. Old messages keep the UnRead value
                    // they arrived with.
                    inboxMessages?.ForEach(x => x.UnRead = true);   // inbox list are not read

                    Collection.AddRange(inboxMessages ?? new List<VoiceMessage>());
                    Collection.AddRange(messages.DataModel?.Old ?? new List<VoiceMessage>());
                    // Newest first by Time. A message's place in the merged list before sorting
                    // does not decide its final order.
                    Collection = new VoiceMessageListViewModel(Collection.OrderByDescending(x => x.Time).ToList());

                    Collection.ForEach(x =>
                    {
                        // This is a workaround of unknown issue with the api
                        if(x.ID == null)
                        {
                            // Messages without an ID are kept but flagged invalid; they stay out
                            // of the play list, whose keys are the IDs.
                            x.IsNotValid = true;
                        }

                        // The parent is set before InitializeCommands is called on each message.
                        x.ParentViewModel = this;
                        x.InitializeCommands();
                    });

                    ItemsSource = Collection;

                    // An empty box after a successful load shows the same no-data state as a
                    // failed load.
                    if (Collection.Count == 0)
                    {
                        BackgroundColor = C.LightTernaryTextColor;
                        NoAvailableData = true;
                    }
                }
                else
                {
                    await DisplayAlert(AppResources.UnknownAction, _response.ExceptionMessage, AppResources.Ok);
                    BackgroundColor = C.LightTernaryTextColor;
                    NoAvailableData = true;
                }
            }
            else if (response.StatusCode == System.Net.HttpStatusCode.NotFound)
            {
                NoAvailableData = true;
                BackgroundColor = C.LightTernaryTextColor;
            }
            else
            {
                await DisplayAlert(AppResources.UnknownAction, response.ExceptionMessage, AppResources.Ok);
            }
            IsBusy = false;

            // Each item carries the message ID as its key, the local file name and the caller
            // number. The handlers are attached after the play list is created.
            AudioPlayList = _audioPlayListFactory.Create(Collection.Where(item => !item.IsNotValid).Select(item => 
            new Core.Services.Audio.PlayList.AudioItem(item.ID, VoiceMessage.GetFileName(item.ID), item.CallerID_Number)).ToList());
            AudioPlayList.AudioPlayTimeChanged += AudioPlayList_AudioPlayTimeChanged;
            AudioPlayList.AudioStateChanged += AudioPlayList_AudioStateChanged;
        }

        /// <summary>
        /// Events for IDs not found in Collection are ignored. When IDs repeat, only the first
        /// matching message is updated.
        /// </summary>
        private void AudioPlayList_AudioStateChanged(object sender, AudioStateChangedEventArgs e)
        {
            var playingVoiceMsg = Collection.FirstOrDefault(item => item.ID == e.Id);
            if (playingVoiceMsg != null)
            {
                // Stopped (played to the end) leaves the position at the end; Paused and None
                // (terminated when another message plays) keep it.
                if (e.NewState == AudioPlaybackState.Stopped)
                {
                    playingVoiceMsg.IsPlaying = false;
                    // Setting PlayingTime to SliderMaximumValue leaves the slider at its end after
                    // the message has played to completion.
                    playingVoiceMsg.PlayingTime = playingVoiceMsg.SliderMaximumValue;
                }
                else
                    playingVoiceMsg.IsPlaying = e.NewState == AudioPlaybackState.Playing;
            }
        }

        private void AudioPlayList_AudioPlayTimeChanged(object sender, AudioPlayTimeChangedEventArgs e)
        {
            var playingMessage = Collection.FirstOrDefault(item => item.ID == e.Id);
            if (playingMessage != null)
                playingMessage.PlayingTime = e.CurrentPlayTime;
        }
        /// <summary>
        /// Keeps the newest-first order even after messages were removed or changed.
        /// </summary>
        public void Refresh()
        {
            RefreshSahreAndDeleteAvailability();
            ItemsSource = Collection.OrderByDescending(x => x.Time);
        }

        /// <summary>
        /// Clears only the player mode flag on each message and does not change playback.
        /// </summary>
        public void ResetAllToDefaultMode()
        {
            Collection.ForEach(x =>
            {
                x.IsPlayerMode = false;
            });
        }

        /// <summary>
        /// Zero selected disables both buttons, one selected enables both, and two or more enable
        /// only delete. For example, three selected give delete on and share off.
        /// </summary>
        public void RefreshSahreAndDeleteAvailability()
        {
            var selectedCount = Collection.FindAll(x => x.IsSelected == true).Count;
            if (selectedCount == 0)
                IsShareEnabled = IsDeleteEnabled = false;

            if (selectedCount == 1)
                IsDeleteEnabled = IsShareEnabled = true;

            if (selectedCount > 1)
            {
                IsDeleteEnabled = true;
                IsShareEnabled = false;
            }
        }

        public void RefreshHeaderText()
        {
            // Uses the UnRead flags in Collection, while Init uses the counters reported by the
            // box.
            HeaderText = GetHeaderText(Collection.FindAll(x => x.UnRead).Count,
                                       Collection.FindAll(x => !x.UnRead).Count);
        }

        private string GetHeaderText(int newUnreadMsg, int oldReadMsg)
        {
            // Only the old count switches to the plural resource, and only above 1. For example,
            // (3, 0) and (3, 1) both use OldMessage, while (3, 2) uses OldMessages.
            string oldMsg = oldReadMsg > 1 ? AppResources.OldMessages : AppResources.OldMessage;
            return $"{newUnreadMsg} {AppResources.New}, {oldReadMsg} {oldMsg}";
        }

        private void TerminateThis()
        {
            if (AudioPlayList != null)
            {
                // Unsubscribing before TerminateSelf means no state or time events reach this view
                // model during or after shutdown.
                AudioPlayList.AudioStateChanged -= AudioPlayList_AudioStateChanged;
                AudioPlayList.AudioPlayTimeChanged -= AudioPlayList_AudioPlayTimeChanged;
                AudioPlayList.TerminateSelf();
            }
        }
    }
}
