/*
 * Drives call transfer for a held call: Initialize binds a call event and holder phone, then blind
 * transfers (to a selected target or a queue) and attended transfers go through
 * TransfercallActionREST. Call and end events fed into the Check methods update the progress texts
 * of an attended consultation and close modal pages. Public flags carry state between these
 * handlers, and ResetFlags clears five of them but not the queue, forward or other-phone flags.
 * Initialize must run before any transfer or Check method, since they dereference HolderPhone,
 * TransfercallInitiateEvent and TransfercallAction.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using WELVANOR.Helpers;
using WELVANOR.Models;
using WELVANOR.Resx;
using WELVANOR.Services;
using WELVANOR.Views;
using Xamarin.Forms;

namespace WELVANOR.ViewModels
{
    public class TransfercallViewModel : BaseViewModel
    {
        /// <summary>
        /// Used for every log line here and passed to the queue and contact lookups.
        /// </summary>
        public LogHelper Log;

        /// <summary>
        /// Pushes AttendedTransferPage and pops one, two or all modal pages depending on how a
        /// transfer ends.
        /// </summary>
        private TransfercallNavigation Navigation;

        public TransfercallViewModel(LogHelper log, TransfercallNavigation navigation)
        {
            Log = log;

            Navigation = navigation;
        }


        /// <summary>
        /// The caller name and line are filled in by the compiler for logging.
        /// TryToDetectSelectedMivonixemOnAnotherCallerPhone also calls this to rebind to another
        /// call, so each call replaces the action object and commands and clears both progress
        /// texts, but leaves the flags and SelectedMivonixem as they are.
        /// </summary>
        public void Initialize(CallEvent call, Mivonixem holderMivonixem, [CallerMemberName] string caller = null, [CallerLineNumber] int lineNumber = 0)
        {
            HolderPhone = holderMivonixem;
            // The initiator's number is matched against end events in CheckToCancelTransfercall
            // and excluded when detecting forwarded or queue-answered legs.
            InitiatorNumber = call.OtherNumber;
            TransfercallInitiateEvent = call;

            AttendedTransfer_ProgressTextType = string.Empty;
            AttendedTransfer_ProgressTextIdentifier = string.Empty;

            TransfercallAction = new TransfercallActionREST();

            // Both commands wrap async void methods, so Execute returns before the REST request
            // completes.
            CompleteAttendedTransferCommand = new Command(CompleteAttendedTransfer);
            CancelAttendedTransferCommand = new Command(CancelAttendedTransfer);

            Log.Info($"{call}\nTransfercallViewModel has been initialized by: {caller}  line: {lineNumber}");
        }





        public Mivonixem HolderPhone { get; set; }

        public string InitiatorNumber { get; set; }

        /// <summary>
        /// Assigned by the detect methods below or through the public setter; IsPossibleToProgress
        /// reads it without a null check.
        /// </summary>
        public Mivonixem SelectedMivonixem { get; set; }

        public CallEvent TransfercallInitiateEvent { get; set; }

        public TransfercallActionREST TransfercallAction { get; set; }

        public ICommand CompleteAttendedTransferCommand { get; set; }

        public ICommand CancelAttendedTransferCommand { get; set; }


        public bool BlindTransferFlag { get; set; }

        public bool AttendedTransferRunFlag { get; set; }

        /// <summary>
        /// If true, it means, that the transfercall started another caller phone.
        /// </summary>
        public bool AttendedTransferRunOnAnotherCallerPhone { get; set; }

        /// <summary>
        /// Same pattern as the other Set methods: assigns the flag and logs who changed it.
        /// </summary>
        public void SetAttendedTransferRunOnAnotherCallerPhone(bool value, [CallerMemberName] string caller = null, [CallerLineNumber] int lineNumber = 0)
        {
            AttendedTransferRunOnAnotherCallerPhone = value;
            Log.Info($"AttendedTransferRunOnAnotherCallerPhone is set to: {AttendedTransferRunOnAnotherCallerPhone},  by: {caller},  line: {lineNumber} ");
        }



        public bool AttendedTransferJoinedQueue { get; set; }


        public bool AttendedTransferHasForwarded { get; set; }

        public string AttendedTransferForwardedNumber { get; set; }



        public string AttentiveChannel { get; set; }

        /// <summary>
        /// Removes the last ten characters, the length of "-attentive", so "X-attentive" becomes
        /// "X". Any caller must first set AttentiveChannel, or this getter throws on null; a
        /// channel shorter than the suffix makes Substring throw.
        /// </summary>
        public string AttentiveChannelID
        {
            get
            {
                return AttentiveChannel.Substring(0, AttentiveChannel.Length - "-attentive".Length);
            }
        }

        private string attendedtransfer_texttype;
        /// <summary>
        /// Set through BaseViewModel.SetProperty, unlike the plain auto-properties, and written by
        /// the progress detection in CheckToShowAttendedTransfer.
        /// </summary>
        public string AttendedTransfer_ProgressTextType
        {
            get
            {
                return attendedtransfer_texttype;
            }
            set
            {
                SetProperty(ref attendedtransfer_texttype, value);
            }
        }

        private string attendedtransfer_textidentifier;
        public string AttendedTransfer_ProgressTextIdentifier
        {
            get
            {
                return attendedtransfer_textidentifier;
            }
            set
            {
                SetProperty(ref attendedtransfer_textidentifier, value);
            }
        }



        /// <summary>
        /// Still written by CompleteAttendedTransfer and ResetFlags, though nothing here reads it.
        /// </summary>
        [Obsolete("This property is not being used anymore, but it might be needed later")]
        public bool CompleteAttendedTransferFlag { get; set; }


        /// <summary>
        /// Read by CheckToCancelAttendedTransfer: when true, an ended consultation pops only the
        /// top modal page instead of all of them.
        /// </summary>
        public bool CancelAttendedTransferFlag { get; set; }

        public void SetCancelAttendedTransferFlag(bool value, [CallerMemberName] string caller = null, [CallerLineNumber] int lineNumber = 0)
        {
            CancelAttendedTransferFlag = value;
            Log.Info($"CancelAttendedTransferFlag is set to: {CancelAttendedTransferFlag},  by: {caller},  line: {lineNumber} ");
        }

        /// <summary>
        /// If this flag true, means that the call was transferred and the transfercall was ended. 
        /// </summary>
        public bool AttendedTransferIsEnded { get; set; }

        public void SetAttendedTransferIsEnded(bool value, [CallerMemberName] string caller = null, [CallerLineNumber] int lineNumber = 0)
        {
            AttendedTransferIsEnded = value;
            Log.Info($"AttendedTransferIsEnded is set to: {AttendedTransferIsEnded},  by: {caller},  line: {lineNumber} ");
        }

        private bool isselectedmivonixemanswered;
        /// <summary>
        /// Set true when the target answers directly, a queue agent answers, or a forwarded number
        /// answers; cleared each time a new local consultation starts.
        /// </summary>
        public bool IsSelectedMivonixemAnswered
        {
            get { return isselectedmivonixemanswered; }
            set { SetProperty(ref isselectedmivonixemanswered, value); }
        }


        /// <summary>
        /// Refuses targets that are in DND, speaking, ringing or offline and tells the user why.
        /// Throws if SelectedMivonixem is null, which callers catch.
        /// </summary>
        public async Task<bool> IsPossibleToProgress()
        {
            if (SelectedMivonixem.State == MivonixemState.DND)
            {
                await DisplayAlert(AppResources.NonOperational, AppResources.NotPossibleToTransferCallToDNDMessage, AppResources.Ok);
                return false;
            }

            // Speaking and Ringing share one message; the states are tested in order and the first
            // match returns false.
            if (SelectedMivonixem.State == MivonixemState.Speaking
                || SelectedMivonixem.State == MivonixemState.Ringing)
            {
                await DisplayAlert(AppResources.NonOperational, AppResources.NotPossibleToTransferCallToSpeakingRingingMessage, AppResources.Ok);
                return false;
            }

            if (SelectedMivonixem.State == MivonixemState.Offline)
            {
                await DisplayAlert(AppResources.NonOperational, AppResources.NotPossibleToTransferCallToOfflineMessage, AppResources.Ok);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Skips IsPossibleToProgress, since a queue has no target state. An empty number returns
        /// silently without raising BlindTransferFlag.
        /// </summary>
        public async Task BlindTransferToQueue(string queueNumber)
        {
            try
            {
                Log.Info($"Trying to establish BlindTransfer to queue.");

                if (string.IsNullOrEmpty(queueNumber))
                {
                    return;
                }

                // Raised before the request and lowered if the server reports failure, so after
                // this method it is true only for a successful transfer.
                BlindTransferFlag = true;

                // OtherChannel, the initiator's leg, is what gets transferred, unlike
                // AttendedTransferStart, which uses Channel.
                DataResponseResult res = await TransfercallAction.Transfer(queueNumber, TransfercallInitiateEvent.OtherChannel);

                if (res.IsSuccessDataRetrieved)
                {
                    // Pops two modal pages, while BlindTransfer pops every modal page.
                    await Navigation.PopModalTowPages();

                    RA.T.Show(res.ExtraMessage);

                }
                else
                {
                    BlindTransferFlag = false;
                    await DisplayAlert(AppResources.FailedToComplete, res.ExtraMessage, AppResources.Ok);
                }

                Log.Info("BlindTransfer to queue established successfully.");
            }
            catch (Exception ex)
            {

                // Exceptions are tracked and logged but not rethrown, so awaiting callers always
                // see normal completion.
                RA.TrackError(ex, new System.Collections.Generic.Dictionary<string, string> { { "Issue", "BlindTransfer to queue could not be established." } });
                Log.Error("BlindTransfer to queue could not be established.", ex);
            }

        }

        public async Task BlindTransfer()
        {
            try
            {
                Log.Info($"Trying to establish BlindTransfer.");

                // Runs before the null-safe check below, so a null SelectedMivonixem throws here
                // and ends in the catch block.
                if (!await IsPossibleToProgress()) { return; }

                if (string.IsNullOrEmpty(SelectedMivonixem?.MobileOrExtension)) { return; }

                BlindTransferFlag = true;

                DataResponseResult res = await TransfercallAction.Transfer(SelectedMivonixem.MobileOrExtension, TransfercallInitiateEvent.OtherChannel);

                if (res.IsSuccessDataRetrieved)
                {
                    await Navigation.PopModalAllPages();

                    RA.T.Show(res.ExtraMessage);

                }
                else
                {
                    BlindTransferFlag = false;
                    await DisplayAlert(AppResources.FailedToComplete, res.ExtraMessage, AppResources.Ok);
                }

                Log.Info("BlindTransfer established successfully.");
            }
            catch (Exception ex)
            {

                RA.TrackError(ex, new System.Collections.Generic.Dictionary<string, string> { { "Issue", "BlindTransfer could not be established." } });
                Log.Error("BlindTransfer could not be established.", ex);
            }

        }

        /// <summary>
        /// Sets no flag and does not navigate: the attended page is pushed later, when
        /// CheckToShowAttendedTransfer sees a call event on an "-attentive" channel.
        /// </summary>
        public async Task AttendedTransferStart()
        {
            try
            {
                Log.Info("Trying to establish AttendedTransferStart.");

                if (!await IsPossibleToProgress()) { return; }

                if (string.IsNullOrEmpty(SelectedMivonixem?.MobileOrExtension)) { return; }


                // Uses the initiating event's own Channel, not OtherChannel as the blind transfers
                // do.
                DataResponseResult res = await TransfercallAction.AttendedTransferStart(SelectedMivonixem.MobileOrExtension, TransfercallInitiateEvent.Channel);

                if (res.IsSuccessDataRetrieved)
                {
                    RA.T.Show(res.ExtraMessage);
                }
                else
                {
                    await DisplayAlert(AppResources.FailedToComplete, res.ExtraMessage, AppResources.Ok);
                }
                Log.Info("AttendedTransferStart established successfully.");
            }
            catch (Exception ex)
            {
                RA.TrackError(ex, new System.Collections.Generic.Dictionary<string, string> { { "Issue", "AttendedTransferStart could not be established." } });
                Log.Error("AttendedTransferStart could not be established.", ex);
            }

        }

        /// <summary>
        /// Runs from CompleteAttendedTransferCommand as async void. IsBusy is cleared after the try
        /// block, and since the catch swallows every exception, it is cleared on failure as well.
        /// The request is keyed by the holder's number, not the target's.
        /// </summary>
        public async void CompleteAttendedTransfer()
        {
            IsBusy = true;

            try
            {
                Log.Info($"Trying to establish CompleteAttendedTransfer.");

                DataResponseResult res = await TransfercallAction.CompleteAttendedTransfer(HolderPhone.MobileOrExtension);

                if (res.IsSuccessDataRetrieved)
                {
                    CompleteAttendedTransferFlag = true;

                    RA.T.Show(res.ExtraMessage);

                }
                else
                {
                    CompleteAttendedTransferFlag = false;
                    await DisplayAlert(AppResources.FailedToComplete, res.ExtraMessage, AppResources.Ok);
                }
                Log.Info("CompleteAttendedTransfer established successfully.");
            }
            catch (Exception ex)
            {

                RA.TrackError(ex, new System.Collections.Generic.Dictionary<string, string> { { "Issue", "CompleteAttendedTransfer could not be established." } });
                Log.Error("CompleteAttendedTransfer could not be established.", ex);
            }

            IsBusy = false;
        }

        /// <summary>
        /// Same shape as CompleteAttendedTransfer, but the outcome is stored through
        /// SetCancelAttendedTransferFlag, which CheckToCancelAttendedTransfer reads.
        /// </summary>
        public async void CancelAttendedTransfer()
        {
            IsBusy = true;

            try
            {
                Log.Info($"Trying to establish CancelAttendedTransfer.");

                DataResponseResult res = await TransfercallAction.CancelAttendedTransfer(HolderPhone.MobileOrExtension);

                if (res.IsSuccessDataRetrieved)
                {
                    // A true value makes the later end of the "-attentive" channel pop only the
                    // attended page.
                    SetCancelAttendedTransferFlag(true);

                    RA.T.Show(res.ExtraMessage);
                }
                else
                {
                    SetCancelAttendedTransferFlag(false);
                    await DisplayAlert(AppResources.FailedToComplete, res.ExtraMessage, AppResources.Ok);
                }

                Log.Info("CancelAttendedTransfer established successfully.");
            }
            catch (Exception ex)
            {

                RA.TrackError(ex, new System.Collections.Generic.Dictionary<string, string> { { "Issue", "CancelAttendedTransfer could not be established." } });
                Log.Error("CancelAttendedTransfer could not be established.", ex);
            }

            IsBusy = false;
        }


        /// <summary>
        /// Leaves AttendedTransferJoinedQueue, AttendedTransferHasForwarded and
        /// AttendedTransferRunOnAnotherCallerPhone unchanged.
        /// </summary>
        public void ResetFlags()
        {
            BlindTransferFlag = false;
            AttendedTransferRunFlag = false;
            SetAttendedTransferIsEnded(false);
            SetCancelAttendedTransferFlag(false);
            CompleteAttendedTransferFlag = false;
        }

        public async void CheckToCancelTransfercall(EndEvent end, Mivonixem mivonixem, Mivonixem otherMivonixem)
        {
            // Each of the four cases requires the end event's channel to equal the initiating
            // channel. They cover: the holder as the event's phone with the initiator as the other
            // number; the holder as the other phone with the initiator as the extension; the
            // holder on both sides; or a transfer run from another phone whose event involves the
            // holder. Any match closes all modal pages.
            if ((HolderPhone == mivonixem && InitiatorNumber == end.OtherNumber && TransfercallInitiateEvent.Channel == end.Channel)
                || (HolderPhone == otherMivonixem && InitiatorNumber == end.Extension && TransfercallInitiateEvent.Channel == end.Channel)
                || (end.Extension == HolderPhone.MobileOrExtension && end.OtherNumber == HolderPhone.MobileOrExtension && TransfercallInitiateEvent.Channel == end.Channel)
                || (AttendedTransferRunOnAnotherCallerPhone && TransfercallInitiateEvent.Channel == end.Channel && end.HasExtensionOrNumber(HolderPhone)))
            {
                await Navigation.PopModalAllPages();
            }
        }

        /// <summary>
        /// Empty; callers get no effect.
        /// </summary>
        public void CheckToCancelTransfercall2(CallEvent callEvent)
        {

        }

        /// <summary>
        /// Handles every call event during a transfer. It first notices an "-attentive" channel and
        /// decides whether the consultation runs on this user's phone or another. It then detects
        /// the target and updates the progress texts for four cases, in order: target answered
        /// directly, target and holder in a queue, queue agent answered, or call forwarded.
        /// </summary>
        public void CheckToShowAttendedTransfer(CallEvent call, Mivonixem mivonixem)
        {
            if (call.Channel.Contains("-attentive"))
            {
                AttentiveChannel = call.Channel;

                // Only a consultation from one of the logged-in contact's own numbers opens the
                // attended page; any other extension marks the transfer as running on another
                // phone.
                if (RA.L.LoggedInContact.ContainsMobileOrExtension(call.Extension))
                {
                    AttendedTransferRunFlag = true;
                    // A new consultation starts unanswered, also after a cancelled one.
                    IsSelectedMivonixemAnswered = false;

                    Navigation.PushModal(new AttendedTransferPage());
                }
                else
                {
                    SetAttendedTransferRunOnAnotherCallerPhone(true);
                }
            }


            if (AttendedTransferRunOnAnotherCallerPhone)
            {
                // Can run on the same event that just set the other-phone flag above.
                TryToDetectSelectedMivonixemOnAnotherCallerPhone(call, mivonixem);
            }

            if (AttendedTransferRunFlag)
            {
                TryToDetectSelectedMivonixem(call);
            }

            // Events seen only through another phone stop here unless a local consultation has
            // also started.
            if (!AttendedTransferRunFlag) { return; }


            if ((call.HasExtensionOrNumber(SelectedMivonixem) && call.CallType == SpeakingEnum.NormalSpeaking))
            {
                IsSelectedMivonixemAnswered = true;
                AttendedTransfer_ProgressTextIdentifier = SelectedMivonixem?.Parent?.AvailableName;
            }


            if ((call.HasExtensionOrNumber(SelectedMivonixem) && call.HasExtensionOrNumber(HolderPhone) && call.CallType == SpeakingEnum.QueueSpeaking))
            {
                AttendedTransferJoinedQueue = true;
                AttendedTransfer_ProgressTextType = AppResources.Queue ?? "";
                // Builds "name - id", for example "Sales - 700"; if FindQueue returns null, the
                // null name concatenates as empty, giving " - 700".
                AttendedTransfer_ProgressTextIdentifier = RA.L.QueuesViewModel.FindQueue(call.ForeignID, Log)?.Name + " - " + call.ForeignID;

                // Cleared here and required false by the forward block below, so after a queue
                // join the forward branch no longer fires.
                AttendedTransferHasForwarded = false;

            }

            // A queue agent is recognised as a leg on the holder that involves neither the target
            // nor the initiator and whose other channel is the base of the attentive channel.
            if (AttendedTransferJoinedQueue && call.HasExtensionOrNumber(HolderPhone) && !call.HasExtensionOrNumber(SelectedMivonixem) && !call.HasExtensionOrNumber(InitiatorNumber) && call.CallType == SpeakingEnum.NormalSpeaking && call.OtherChannel == AttentiveChannelID)
            {
                AttendedTransfer_ProgressTextType = AppResources.AnsweredBy ?? "";
                AttendedTransfer_ProgressTextIdentifier = call.Extension + " " + call.Name;
                IsSelectedMivonixemAnswered = true;
            }

            // Same leg filter as the queue-agent case, but without a queue: the consultation was
            // forwarded. ComingCall shows ringing and NormalSpeaking shows answered, and both
            // record the extension so that CheckToCancelAttendedTransfer can match its end event.
            if ((call.HasExtensionOrNumber(HolderPhone) && !call.HasExtensionOrNumber(SelectedMivonixem))
                && !call.HasExtensionOrNumber(InitiatorNumber)
                && call.OtherChannel == AttentiveChannelID
                && !AttendedTransferJoinedQueue)
            {
                AttendedTransferHasForwarded = true;

                if (call.CallType == SpeakingEnum.ComingCall)
                {
                    AttendedTransfer_ProgressTextType = AppResources.RingingTo ?? "";
                    AttendedTransfer_ProgressTextIdentifier = call.Extension + " " + call.Name;

                    AttendedTransferForwardedNumber = call.Extension;
                }

                if (call.CallType == SpeakingEnum.NormalSpeaking)
                {
                    AttendedTransfer_ProgressTextType = AppResources.AnsweredBy ?? "";
                    AttendedTransfer_ProgressTextIdentifier = call.Extension + " " + call.Name;

                    IsSelectedMivonixemAnswered = true;

                    AttendedTransferForwardedNumber = call.Extension;
                }
            }
        }

        /// <summary>
        /// Matches only a ComingCall on the base of the attentive channel and looks up the target
        /// by the event's OtherNumber. On a miss it logs and leaves SelectedMivonixem unchanged.
        /// </summary>
        public void TryToDetectSelectedMivonixem(CallEvent call, [CallerMemberName] string caller = null, [CallerLineNumber] int lineNumber = 0)
        {
            if (call.Channel == AttentiveChannelID && call.CallType == SpeakingEnum.ComingCall)
            {
                Mivonixem mivonixem = RA.L.ContactsViewModel.Contacts.FindMivonixem(call.OtherNumber, Log);

                if (mivonixem != null)
                {
                    Log.Info($"Located SelectedMivonixem: {mivonixem.AvailableName_MobileOrExtension},  by: {caller},  line: {lineNumber},   Details: {mivonixem}");

                    SelectedMivonixem = mivonixem;
                    AttendedTransfer_ProgressTextIdentifier = SelectedMivonixem?.Parent?.AvailableName;
                }
                else
                {
                    Log.Fatal($"Wow: It's a deadly error, there a selected mivonixem should be retrieved in callEvent.");
                }
            }
        }

        /// <summary>
        /// A NormalSpeaking event on the initiating channel rebinds this view model through
        /// Initialize. HolderPhone, InitiatorNumber, TransfercallInitiateEvent and the action
        /// object therefore come from that event before the target is looked up.
        /// </summary>
        public void TryToDetectSelectedMivonixemOnAnotherCallerPhone(CallEvent call, Mivonixem mivonixem, [CallerMemberName] string caller = null, [CallerLineNumber] int lineNumber = 0)
        {

            if (call.Channel == TransfercallInitiateEvent.Channel && call.CallType == SpeakingEnum.NormalSpeaking)
            {
                Initialize(call, mivonixem);

                Mivonixem mivonixemTmp = RA.L.ContactsViewModel.Contacts.FindMivonixem(call.OtherNumber, Log);

                if (mivonixemTmp != null)
                {
                    Log.Info($"Located SelectedMivonixem: {mivonixemTmp.AvailableName_MobileOrExtension},  by: {caller},  line: {lineNumber},   Details: {mivonixemTmp}");

                    SelectedMivonixem = mivonixemTmp;
                    AttendedTransfer_ProgressTextIdentifier = SelectedMivonixem?.Parent?.AvailableName;
                }
                else
                {
                    Log.Fatal($"Wow: It's a deadly error, there a selected mivonixem should be retrieved in callEvent.");
                }
            }
        }


        /// <summary>
        /// Acts only after the consultation has ended or joined a queue, and only for a local run.
        /// A NormalSpeaking event with the same extension and other number as the initiating call
        /// sets the cancel flag.
        /// </summary>
        public void CheckCancelOrCompleteAttendedTransfer(CallEvent call)
        {
            if (AttendedTransferIsEnded || AttendedTransferJoinedQueue)
            {
                if (AttendedTransferRunFlag && call.CallType == SpeakingEnum.NormalSpeaking && TransfercallInitiateEvent.Extension == call.Extension && TransfercallInitiateEvent.OtherNumber == call.OtherNumber)
                {
                    SetCancelAttendedTransferFlag(true);
                }
            }
        }

        /// <summary>
        /// Two paths: the end of the exact "-attentive" channel closes the consultation, and the
        /// end of its base channel handles the target's or the forwarded number's leg.
        /// </summary>
        public async void CheckToCancelAttendedTransfer(EndEvent endEvent, Mivonixem mivonixem, Mivonixem otherMivonixem)
        {
            if (AttendedTransferRunFlag)
            {
                if (endEvent.Channel.Contains("-attentive"))
                {

                    if (endEvent.Channel == AttentiveChannel)
                    {
                        SetAttendedTransferIsEnded(true);

                        // The flag is read only after this 1000 ms delay, so a value set during
                        // that second by CancelAttendedTransfer or
                        // CheckCancelOrCompleteAttendedTransfer is still seen.
                        await Task.Delay(1000);

                        if (CancelAttendedTransferFlag)
                        {
                            await Navigation.PopModalPage();
                        }
                        else
                        {
                            await Navigation.PopModalAllPages();
                        }
                    }
                }

                if (endEvent.Channel == AttentiveChannelID)
                {
                    if (endEvent.HasExtensionOrNumber(SelectedMivonixem))
                    {
                        // Waits 1400 ms, after which the queue and forward flags set by concurrent
                        // call events are checked; if either is set, the page stays open.
                        await Task.Delay(1400);

                        if (AttendedTransferJoinedQueue || AttendedTransferHasForwarded)
                        {
                            return;
                        }

                        await Navigation.PopModalPage();
                        return;
                    }

                    if (endEvent.HasExtensionOrNumber(AttendedTransferForwardedNumber))
                    {
                        // After the same delay, the page is popped only for a forwarded leg that
                        // did not join a queue.
                        await Task.Delay(1400);

                        if (!AttendedTransferJoinedQueue && AttendedTransferHasForwarded) { await Navigation.PopModalPage(); }
                    }
                }
            }
        }
    }
}
