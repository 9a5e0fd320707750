/*
 * Watches call and end events for the logged-in contact and drives the call transfer flow.
 * TrackCallEvent filters each event with CheckEventBelonging and starts the flow through
 * CheckToShowTransfercall when a normal call on the contact's number arrives. It then forwards
 * events to the TransfercallViewModel it created, while TrackEndEvent forwards end events only
 * while the flow runs. TransfercallRunningFlag marks a running flow, and the Log and
 * TransfercallNavigation instances are shared with that view model. ResetFlags, also called from
 * the navigation's multi-page pops, clears the flow's state.
 */
using System;
using WELVANOR.Base;
using WELVANOR.Helpers;
using WELVANOR.Models;
using WELVANOR.Views;
using Xamarin.Forms;

namespace WELVANOR.ViewModels
{
    public class TransfercallHandler : BaseNotifier
    {
        /// <summary>
        /// The tagged logger is passed to the navigation and to each new TransfercallViewModel, so
        /// all their entries share one tag.
        /// </summary>
        public LogHelper Log = LogHelper.CreateTagInstance("TransfercallHandler", LogTagType.Transfercall);
        public TransfercallNavigation Navigation;
        bool istransfercallrunflag;

        public TransfercallHandler()
        {
            this.Navigation = new TransfercallNavigation(this.Log);
        }

        public bool TransfercallRunningFlag { get => istransfercallrunflag; set => this.SetProperty(ref istransfercallrunflag, value); }
        bool transfercallpagesappearingflag;
        public bool TransfercallPagesAppearingFlag { get => transfercallpagesappearingflag; set => this.SetProperty(ref transfercallpagesappearingflag, value); }
        public TransfercallViewModel TransfercallViewModel { get; set; }

        public void TrackCallEvent(CallEvent call, Mivonixem mivonixem, Mivonixem otherMivonixem)
        {
            if (!CheckEventBelonging(call, mivonixem, otherMivonixem))
                return;

            // Logging happens before CheckToShowTransfercall, so the event that starts a flow is
            // not logged here. That event still reaches the view model checks below, because the
            // flag is set by then.
            if (this.TransfercallRunningFlag) Log.Info(call.ToString());
            this.CheckToShowTransfercall(call, mivonixem, otherMivonixem);
            if (this.TransfercallRunningFlag)
            {
                // A running flow must have a view model, and reaching here without one throws
                // instead of dropping the event.
                if (this.TransfercallViewModel == null)
                    throw new NullReferenceException("TransfercallViewModel is not established and transfercall still running, endEvent is missed or something went wrong.");

                // The three checks run in this order on every belonging event of a running flow.
                this.TransfercallViewModel.CheckToCancelTransfercall2(call);
                this.TransfercallViewModel.CheckToShowAttendedTransfer(call, mivonixem);
                this.TransfercallViewModel.CheckCancelOrCompleteAttendedTransfer(call);
            }
        }

        public void TrackEndEvent(EndEvent endevent, Mivonixem mivonixem, Mivonixem otherMivonixem)
        {
            // End events are ignored unless a flow is running, and the belonging filter runs only
            // after that check.
            if (TransfercallRunningFlag)
            {
                if (!CheckEventBelonging(endevent, mivonixem, otherMivonixem))
                    return;
                Log.Info(endevent.ToString());

                // During a blind transfer, end events are only logged and cancel nothing.
                if (this.TransfercallViewModel.BlindTransferFlag)
                    return;
                this.TransfercallViewModel.CheckToCancelTransfercall(endevent, mivonixem, otherMivonixem);
                this.TransfercallViewModel.CheckToCancelAttendedTransfer(endevent, mivonixem, otherMivonixem);
            }
        }

        /// <summary>
        /// Starts a flow only when none is running, the call is NormalSpeaking, and its Extension
        /// matches the contact's mobile or extension, whatever EnableExtensionForTransfercall says.
        /// The flag is set before the view model is built and initialized with this call. The page
        /// push is queued on the main thread and not awaited, so the method returns before the page
        /// shows; PushModal then raises ShownPagesCount.
        /// </summary>
        public void CheckToShowTransfercall(CallEvent call, Mivonixem mivonixem, Mivonixem otherMivonixem)
        {
            if (!this.TransfercallRunningFlag && call.CallType == SpeakingEnum.NormalSpeaking && RA.L.LoggedInContact.ContainsMobileOrExtension(call.Extension))
            {
                this.TransfercallRunningFlag = true;

                this.TransfercallViewModel = new TransfercallViewModel(this.Log, this.Navigation);
                this.TransfercallViewModel.Initialize(call, mivonixem);
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await this.Navigation.PushModal(new TransfercallPage());
                });
            }
        }

        /// <summary>
        /// Returns false when both mivonixem values are null or nobody is logged in. Otherwise
        /// Extension or OtherNumber must belong to the contact. With EnableExtensionForTransfercall
        /// set, a mobile or an extension matches; otherwise only a mobile number does. So an event
        /// whose only match is an extension returns false when the setting is off.
        /// </summary>
        public static bool CheckEventBelonging(CallEvent callevent, Mivonixem mivonixem, Mivonixem otherMivonixem)
        {
            if (mivonixem == null && otherMivonixem == null)
                return false;
            if (RA.L.LoggedInContact == null)
                return false;

            if (Settings.EnableExtensionForTransfercall)
            {
                if (!RA.L.LoggedInContact.ContainsMobileOrExtension(callevent.Extension) &&
                    !RA.L.LoggedInContact.ContainsMobileOrExtension(callevent.OtherNumber))
                {
                    return false;
                }
            }
            else
            {
                if (!RA.L.LoggedInContact.ContainsMobileNumber(callevent.Extension) &&
                    !RA.L.LoggedInContact.ContainsMobileNumber(callevent.OtherNumber))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Applies the same rules as the CallEvent overload to an EndEvent.
        /// </summary>
        public static bool CheckEventBelonging(EndEvent endEvent, Mivonixem mivonixem, Mivonixem otherMivonixem)
        {
            if (mivonixem == null && otherMivonixem == null)
                return false;
            if (RA.L.LoggedInContact == null)
                return false;

            if (Settings.EnableExtensionForTransfercall)
            {
                if (!RA.L.LoggedInContact.ContainsMobileOrExtension(endEvent.Extension) &&
                    !RA.L.LoggedInContact.ContainsMobileOrExtension(endEvent.OtherNumber))
                {
                    return false;
                }
            }
            else
            {
                if (!RA.L.LoggedInContact.ContainsMobileNumber(endEvent.Extension) &&
                    !RA.L.LoggedInContact.ContainsMobileNumber(endEvent.OtherNumber))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// PopModalAllPages is started but not awaited, so ResetFlags here runs before the pages
        /// are closed; the pop also resets the flags itself.
        /// </summary>
        public void ResetTransfercallOnResume()
        {
            if (this.TransfercallPagesAppearingFlag)
                this.Navigation?.PopModalAllPages();
            this.ResetFlags();
        }

        /// <summary>
        /// Drops the view model and clears the flags, but leaves shown pages and the navigation's
        /// page count as they are.
        /// </summary>
        public void Dispose()
        {        
            this.TransfercallViewModel = null;
            this.ResetFlags();
        }

        public void ResetFlags()
        {
            this.TransfercallPagesAppearingFlag = false;
            this.TransfercallRunningFlag = false;
        }
    }
}
