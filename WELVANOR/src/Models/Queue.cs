/*
 * Keeps the live state of phone queues in step with incoming queue events: agents added, updated
 * or removed, and callers joining or leaving. It also wraps the REST calls for member changes,
 * call transfers and a set of permission flags. Queue stores every member and waiting call twice:
 * in a dictionary keyed by interface or channel for lookup, and in an observable list for binding.
 * Its Add and Remove overloads keep both stores and the shared counters on RA.L.QueuesViewModel in
 * step. A QueueMember's Priority is clamped through its Parent's strategy, so Parent must be set
 * before Priority. WaitingCall runs a one-second timer that counts a caller's talk time while its
 * flag stays set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

using Xamarin.Forms;

using WELVANOR.Base;
using WELVANOR.Resx;
using WELVANOR.Services;
using WELVANOR.Helpers;

namespace WELVANOR.Models
{
    /// <summary>
    /// One queue. It is rebuilt from events through the Add, Update and Remove overloads, and
    /// ClearAsteriskEvents empties it before a fresh load.
    /// </summary>
    public class Queue : BaseModel
    {
        // Realtime Properties
        public Dictionary<string, QueueMember> MemberDictionary { get; set; } = new Dictionary<string, QueueMember>();
        /// <summary>
        /// Holds the same QueueMember objects as MemberDictionary, keyed there by Iface. The
        /// dictionary is updated first and rejects a duplicate Iface, so the list never gets a
        /// second copy.
        /// </summary>
        public ObservableList<QueueMember> MemberCollection { get; set; } = new ObservableList<QueueMember>();
        /// <summary>
        /// Keyed by the caller's Channel. WaitingCallCollection mirrors it for display in the same
        /// way the member pair works.
        /// </summary>
        public Dictionary<string, WaitingCall> WaitingCallDictionary { get; set; } = new Dictionary<string, WaitingCall>();
        public ObservableList<WaitingCall> WaitingCallCollection { get; set; } = new ObservableList<WaitingCall>();

        /// <summary>
        /// Passed into the TryAdd, ValueOf and FindMivonixem helpers so their lookups are logged
        /// under this queue's tag.
        /// </summary>
        LogHelper log = LogHelper.CreateTagInstance(nameof(Queue), LogTagType.AsterisksEvent);

        // Static Properties
        public int ID { get; set; }
        public int CompanyID { get; set; }
        public int Extension { get; set; }
        public string Name { get; set; }
        public int? ServiceLevel { get; set; }
        public bool NoShow { get; set; }
        public string Strategy { get; set; }

        // Logic Properties
        public string QueueID { get { if (queueID == null) { queueID = Extension.ToString(); } return queueID; } set { queueID = value; } } private string queueID;
        public ICommand CallHistoryCommand { get; set; }
        /// <summary>
        /// Cuts names longer than nine characters to their first nine plus "..", so "Reception
        /// Desk" becomes "Reception..". A null Name makes the comparison false and is returned as
        /// null.
        /// </summary>
        public string ShortName { get { return Name?.Length > 9 ? Name?.Substring(0, 9) + ".." : Name; } }
        /// <summary>
        /// Extension 200 with Name "Sales" gives "200 - Sales". DeleteMember puts this text into
        /// its confirmation message.
        /// </summary>
        public string Title { get { return Extension + " - " + Name; } }
        /// <summary>
        /// Joins the status event, DND count, member count and waiting count into one
        /// comma-separated text. A null status event leaves the first slot empty.
        /// </summary>
        public string AsString { get { return $"{queuestatusEvent?.ToString()}, {DND}, {MembersCount}, {WaitingCallsCount}"; } }

        bool isvisible = true;
        public bool IsVisible { get { return isvisible; } set { SetProperty(ref isvisible, value); } }

        QueueState queuestate = QueueState.Offline;
        /// <summary>
        /// Starts Offline. Add moves it to Available unless it is Disable, and Remove sets it back
        /// to Offline when the last member leaves.
        /// </summary>
        public QueueState QueueState { get { return queuestate; } set { SetProperty(ref queuestate, value); } }

        QueueStatusEvent queuestatusEvent;
        public QueueStatusEvent QueueStatusEvent { get { return queuestatusEvent; } set { SetProperty(ref queuestatusEvent, value); } }

        string available;
        public string Available { get { return available; } set { SetProperty(ref available, value); } }

        int dnd;
        /// <summary>
        /// Written only by RefreshStatesCount and holds the number of members whose state is DND.
        /// </summary>
        public int DND { get { return dnd; } set { SetProperty(ref dnd, value); } }

        /// <summary>
        /// Computed from the list with no notifying setter, so Add and Remove raise the change for
        /// it themselves.
        /// </summary>
        public int MembersCount { get { return MemberCollection.Count; } }

        bool iseditable;
        /// <summary>
        /// Setting this pushes the same value to every current member. Members added later copy it
        /// in Add, so all members share the queue's edit mode.
        /// </summary>
        public bool IsEditable
        {
            get
            {
                return iseditable;
            }
            set
            {
                SetProperty(ref iseditable, value);

                foreach (var member in MemberCollection)
                    member.IsEditable = iseditable;
            }
        }

        int waitingcallscounter;
        /// <summary>
        /// Counted separately from WaitingCallCollection.Count. Add increments it, Remove
        /// decrements it, and ClearAsteriskEvents resets it to zero.
        /// </summary>
        public int WaitingCallsCount { get { return waitingcallscounter; } set { SetProperty(ref waitingcallscounter, value); } }

        bool waitinginqueueVisibility;
        public bool WaitingInQueueVisibility { get { return waitinginqueueVisibility; } set { SetProperty(ref waitinginqueueVisibility, value); } }

        /// <summary>
        /// An exact, case-sensitive match on the two strategy names. When true, members are ordered
        /// by AddedOrder; otherwise they are ordered by the event's Penalty.
        /// </summary>
        public bool IsLinearStrategy { get => Strategy == "linear" || Strategy == "rrordered"; }
        public RowMode RowMode { get; set; }

        /// <summary>
        /// Builds the member from the event and looks up the contact entry for its number. After
        /// the duplicate check it updates the "including me" counter, queue state, priority and
        /// edit mode, and assigns the contact entry last.
        /// </summary>
        public void Add(QueueMemberAddedEvent addevent)
        {
            QueueMember member = new QueueMember
            {
                Parent = this,
                Iface = addevent.Iface,
                MobileOrExtension = addevent.Member,
                QueueMemberAddedEvent = addevent,
                AddedOrder = addevent.AddedOrder
            };

            // The lookup happens before the member is stored so that the ownership check below can
            // compare against the logged-in contact's entries.
            Mivonixem mivonixem = RA.L.ContactsViewModel.Contacts.FindMivonixem(addevent.Member, log);

            // A duplicate Iface returns here. Nothing else changes: no state update, no count
            // event and no priority.
            if (MemberDictionary.TryAdd(addevent.Iface, member, log))
            {
                // IsQueueIncludingMe runs before the new member is in MemberCollection, so it only
                // looks at earlier members. The shared counter therefore goes up only when the
                // first of the user's own numbers joins this queue.
                if (mivonixem != null && (RA.L.LoggedInContact?.Mivonixems.Any(x => x == mivonixem) ?? false) && !IsQueueIncludingMe())
                    RA.L.QueuesViewModel.IncludingMeQueues++;

                MemberCollection.Add(member);
            }
            else return;

            // The count is always above zero at this point. The check mainly keeps a Disable state
            // from being overwritten.
            if (MemberCollection.Count > 0 && QueueState != QueueState.Disable)
                QueueState = QueueState.Available;

            RaisePropertyChanged(nameof(MembersCount));
            // Parent was set in the initializer above, which the Priority setter needs for its
            // clamp.
            member.Priority = GetPriority(addevent.Penalty, member.AddedOrder);
            member.IsEditable = IsEditable;

            // Mivonixem is assigned last, after the member is already in MemberCollection;
            // anything that reads Mivonixem from the collection in between sees null.
            member.Mivonixem = mivonixem ??
                               new Mivonixem(member.MobileOrExtension, AppResources.Unknown, PhoneType.Unknown) { State = MivonixemState.Unknown }; 
        }

        /// <summary>
        /// An unknown Iface is ignored. Otherwise the event is stored on the member, which also
        /// copies its fields into the added event, and Priority is recomputed from the new Penalty.
        /// </summary>
        public void Update(QueueMemberUpdatedEvent updateevent)
        {
            QueueMember member = MemberDictionary.ValueOf(updateevent.Iface, log);
            if (member != null)
            {
                member.QueueMemberUpdatedEvent = updateevent;
                member.Priority = GetPriority(updateevent.Penalty, member.AddedOrder);
            }
        }

        /// <summary>
        /// The member leaves the collection before IsQueueIncludingMe runs. The shared counter
        /// therefore drops only when the removed member was the user's last number in this queue.
        /// </summary>
        public void Remove(QueueMemberRemovedEvent removeevent)
        {
            QueueMember member = MemberDictionary.ValueOf(removeevent.Iface, log);
            if (member != null)
            {
                MemberDictionary.Remove(removeevent.Iface);
                MemberCollection.Remove(member);
                RaisePropertyChanged(nameof(MembersCount));

                if ((RA.L.LoggedInContact.Mivonixems.Any(x => x == member.Mivonixem)) && !IsQueueIncludingMe())
                    RA.L.QueuesViewModel.IncludingMeQueues--;
            }
            // This runs even when the Iface was unknown, so an empty queue is always reported as
            // Offline.
            if (MemberCollection.Count == 0)
                QueueState = QueueState.Offline;
        }

        /// <summary>
        /// Compares each member's contact entry with the logged-in contact's entries using ==.
        /// Members still lacking an entry hold null and match nothing.
        /// </summary>
        public bool IsQueueIncludingMe()
        {
            return MemberCollection.Any(member => RA.L.LoggedInContact.Mivonixems.Any(myphone => myphone == member.Mivonixem));
        }

        /// <summary>
        /// Wraps the join event in a WaitingCall keyed by Channel. A duplicate channel returns
        /// before the timer, the counters or the visibility are touched.
        /// </summary>
        public void Add(QueueJoinEvent queuejoinEvent)
        {
            WaitingCall waitingCall = new WaitingCall(queuejoinEvent);

            if (WaitingCallDictionary.TryAdd(queuejoinEvent.Channel, waitingCall, log))
                WaitingCallCollection.Add(waitingCall);
            else return;

            // The timer may not start at all, depending on the setting and on whether the queue
            // detail page is showing.
            waitingCall.StartTalkTimeTimer();
            waitingCall.Parent = this;
            WaitingCallsCount++;
            RA.L.QueuesViewModel.WaitingInQueues++;

            // Visibility is only switched on when the ShowWaitingInQueue setting allows it. Remove
            // switches it off regardless of the setting.
            if (WaitingCallsCount > 0 && Settings.ShowWaitingInQueue)
                WaitingInQueueVisibility = true;
        }

        /// <summary>
        /// An unknown channel does nothing. A match is removed from both stores, its timer flag is
        /// cleared, and the local and shared waiting counts both drop by one.
        /// </summary>
        public void Remove(QueueLeaveEvent queueleaveEvent)
        {
            WaitingCall call = WaitingCallDictionary.ValueOf(queueleaveEvent.Channel, log);
            if (call != null)
            {
                // The call's Channel was copied from the join event, so it holds the same key the
                // leave event was looked up by.
                WaitingCallDictionary.Remove(call.Channel);
                WaitingCallCollection.Remove(call);
                call.StopTalkTimeTimer();
                WaitingCallsCount--;
                RA.L.QueuesViewModel.WaitingInQueues--;

                // Uses <= rather than == so that a count pushed below zero still hides the waiting
                // section.
                if (WaitingCallsCount <= 0)
                    WaitingInQueueVisibility = false;
            }
        }

        /// <summary>
        /// Tallies member states into Available and DND. With 3 Online, 2 Speaking and 1 DND,
        /// Available becomes "3/5" and DND becomes 1. Any other state counts nowhere. Each member
        /// needs a non-null Mivonixem, which Add always assigns.
        /// </summary>
        public void RefreshStatesCount()
        {
            int onlinecounter = 0;
            int speakingcounter = 0;
            int dndcounter = 0;

            foreach (var member in MemberCollection)
            {
                if (member.Mivonixem.State == MivonixemState.Online)
                    onlinecounter++;
                else if (member.Mivonixem.State == MivonixemState.Speaking)
                    speakingcounter++;
                else if (member.Mivonixem.State == MivonixemState.DND)
                    dndcounter++;
            }

            Available = $"{onlinecounter}/{onlinecounter + speakingcounter}";
            DND = dndcounter;
        }

        /// <summary>
        /// Empties both stores and the waiting count. QueueState, Available, DND and the shared
        /// view-model counters keep their values, and QueueStatusEvent is given an instance only
        /// when it is null.
        /// </summary>
        public void ClearAsteriskEvents()
        {
            MemberDictionary.Clear();
            MemberCollection.Clear();
            WaitingCallDictionary.Clear();
            WaitingCallCollection.Clear();
            WaitingCallsCount = 0;
            if (QueueStatusEvent == null)
                QueueStatusEvent = new QueueStatusEvent();
        }

        /// <summary>
        /// With a linear strategy, addedOrder 4 and penalty 10 give 4; with any other strategy they
        /// give 10.
        /// </summary>
        public int GetPriority(int penalty, int addedOrder) => IsLinearStrategy ? addedOrder : penalty;

        /// <summary>
        /// Clamps according to strategy: added order to 1..999, penalty to 0..99.
        /// </summary>
        public int RegulatePriority(int value) => IsLinearStrategy ? RegulateAddedOrder(value) : RegulatePenalty(value);

        /// <summary>
        /// Clamps a penalty to 0..99, so 150 becomes 99 and -3 becomes 0.
        /// </summary>
        int RegulatePenalty(int value) => value > 99 ? 99 : (value < 0 ? 0 : value);

        /// <summary>
        /// Clamps an added order to 1..999, so 0 becomes 1 and 1200 becomes 999.
        /// </summary>
        int RegulateAddedOrder(int value) => value > 999 ? 999 : (value <= 1 ? 1 : value);
    }

    /// <summary>
    /// One agent interface in a queue. Parent must be assigned before Priority or
    /// QueueMemberUpdatedEvent is set, because both setters call into it.
    /// </summary>
    public class QueueMember : BaseModel
    {
        public QueueMember()
        {
            // Binds the delete button to DeleteMember, which asks for confirmation before calling
            // the backend.
            DeleteMemberCommand = new Command(DeleteMember);
        }

        /// <summary>
        /// Interface string used as the key in Queue.MemberDictionary and sent as the body of the
        /// REST delete.
        /// </summary>
        public string Iface { get; set; }
        public Queue Parent { get; set; }
        public ICommand DeleteMemberCommand { get; set; }
        public ICommand ValueChangedCommand { get; set; }
        public int AddedOrder { get; set; }
        public string MobileOrExtension { get; set; }

        int priority;
        /// <summary>
        /// Every assignment is passed through Parent.RegulatePriority, so the stored value always
        /// lies within the strategy's range.
        /// </summary>
        public int Priority { get { return priority; } set { SetProperty(ref priority, Parent.RegulatePriority(value)); } }

        Mivonixem mivonixem;
        public Mivonixem Mivonixem { get { return mivonixem; } set { SetProperty(ref mivonixem, value); } }

        bool iseditable;
        public bool IsEditable { get { return iseditable; } set { SetProperty(ref iseditable, value); } }

        QueueMemberAddedEvent queuememberAddedEvent;
        public QueueMemberAddedEvent QueueMemberAddedEvent { get { return queuememberAddedEvent; } set { SetProperty(ref queuememberAddedEvent, value); } }

        QueueMemberUpdatedEvent queuememberUpdatedEvent;
        public QueueMemberUpdatedEvent QueueMemberUpdatedEvent
        {
            get { return queuememberUpdatedEvent; }
            // Copies the update's paused state, penalty, call count and time since the last call
            // into QueueMemberAddedEvent, so readers of the added event such as Description see
            // current values. This requires QueueMemberAddedEvent to be set already, which Add
            // does.
            set
            {
                Priority = Parent.GetPriority(value.Penalty, AddedOrder);
                QueueMemberAddedEvent.Paused = value.Paused;
                QueueMemberAddedEvent.Penalty = value.Penalty;
                QueueMemberAddedEvent.CallsTaken = value.CallsTaken;
                QueueMemberAddedEvent.DurationSinceLastCall = value.DurationSinceLastCall;
                SetProperty(ref queuememberUpdatedEvent, value);
            }
        }

        /// <summary>
        /// A linear queue shows "201:  Front" and hides the penalty; otherwise it shows "201:5
        /// Front". A null contact entry leaves the name empty.
        /// </summary>
        public string Description
        {
            get
            {
                return Parent.IsLinearStrategy
                        ? MobileOrExtension + ":  " + Mivonixem?.Name
                        : $"{MobileOrExtension}:{QueueMemberAddedEvent.Penalty}  {Mivonixem?.Name}";
            }
        }

        public bool IsToggled { get; set; }

        /// <summary>
        /// Asks for confirmation, then sends the REST delete. Success shows a toast and failure
        /// shows an alert. The member is not removed from the local collections here.
        /// </summary>
        public async void DeleteMember()
        {
            string confirmationMessage =
                AppResources.DoYouWantToRemove + "\n" +
                AppResources.Agent + ": " + MobileOrExtension + " - " + Mivonixem?.Name + "\n" +
                AppResources.From + ": " + Parent.Title + " " + AppResources.queue_ + "?";

            // DisplayAlert returns true only when the Yes button is chosen.
            if (await Application.Current.MainPage.DisplayAlert(AppResources.DeleteConfirmation, confirmationMessage, AppResources.Yes, AppResources.No))
            {
                var response = await new QueueMemberActionREST(this).Delete();

                if (response.IsSuccessDataRetrieved)
                {
                    RA.T.Show(response.ExtraMessage);
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert(AppResources.Error + " !", response.ExtraMessage, AppResources.Ok);
                }
            }
        }
    }

    /// <summary>
    /// Sends add, delete and update requests for one queue member. The endpoint comes from the
    /// parent's QueueID and is fixed when the object is built.
    /// </summary>
    public class QueueMemberActionREST : BaseModel
    {
        QueueMember member;
        BackendDataUri uri;

        public QueueMemberActionREST(QueueMember queueMember)
        {
            member = queueMember;
            // Built once from QueueID, so a member whose Parent changes later would still use the
            // old queue's address.
            uri = RA.Uri.GetUriOfQueueMemberAction(member.Parent.QueueID);
        }

        /// <summary>
        /// Posts the member number with Priority in the penalty field. For a linear queue that
        /// value is the added order.
        /// </summary>
        public async System.Threading.Tasks.Task<DataResponseResult> Add()
        {
            var parameters = new
            {
                member = member.MobileOrExtension,
                penalty = member.Priority
            };

            var response = await HttpRequestAsync(uri, HttpMethodType.Post, parameters);
            if (response.IsSuccessDataRetrieved)
            {
                response.ExtraMessage = AppResources.Agent + ": " + member.Mivonixem?.AvailableName + " - " + member.MobileOrExtension + "\n" + AppResources.HasBeenAddedSuccessfully + "\n";
            }
            else
            {
                response.ExtraMessage = AppResources.Agent + ": " + member.Mivonixem?.AvailableName + " - " + member.MobileOrExtension + "\n" + AppResources.CouldNotBeAdded + ".\n";
            }

            return response;
        }

        public async System.Threading.Tasks.Task<DataResponseResult> Delete()
        {
            // Sends a PUT with only the Iface as its body. The success and failure messages start
            // with the number and name rather than the agent label.
            var response = await HttpRequestAsync(uri, HttpMethodType.Put, member.Iface);

            if (response.IsSuccessDataRetrieved)
            {
                response.ExtraMessage = member.MobileOrExtension + " - " + member.Mivonixem?.AvailableName + "\n" + AppResources.HasBeenRemovedSuccessfully + "\n";
            }
            else
            {
                response.ExtraMessage = member.MobileOrExtension + " - " + member.Mivonixem?.AvailableName + "\n" + AppResources.CouldNotBeRemoved + ".\n";
            }

            return response;
        }

        /// <summary>
        /// Deletes, then adds only if the delete succeeded. When the delete succeeds and the add
        /// fails, the member stays off the queue and the message reports that the update failed.
        /// </summary>
        public async System.Threading.Tasks.Task<DataResponseResult> Update()
        {
            var response = await Delete();
            if (response.IsSuccessDataRetrieved)
                response = await Add();

            if (response.IsSuccessDataRetrieved)
            {
                response.ExtraMessage = AppResources.Agent + ": " + member.Mivonixem?.AvailableName + " - " + member.MobileOrExtension + "\n" + AppResources.HasBeenUpdatedSuccessfully + "\n";
            }
            else
            {
                response.ExtraMessage = AppResources.Agent + ": " + member.Mivonixem?.AvailableName + " - " + member.MobileOrExtension + "\n" + AppResources.CouldNotBeUpdated + ".\n";
            }

            return response;
        }
    }

    /// <summary>
    /// Loads the queue list from the queue endpoint through the base collection.
    /// </summary>
    public class QueuesREST : ModelCollection<Queue>
    {
        public QueuesREST() : base(RA.Uri.GetUriOfQueue())
        {
        }
    }

    /// <summary>
    /// A caller waiting in a queue. It copies its join event and adds a talk-time display that
    /// Queue starts and stops.
    /// </summary>
    public class WaitingCall : QueueJoinEvent
    {
        public WaitingCall(QueueJoinEvent queuejoinEvent)
        {
            Queue = queuejoinEvent.Queue;
            Channel = queuejoinEvent.Channel;
            CallerID = queuejoinEvent.CallerID;
            CallerIDName = queuejoinEvent.CallerIDName;
            CallerVariables = queuejoinEvent.CallerVariables;
            Position = queuejoinEvent.Position;
            Duration = queuejoinEvent.Duration;
            // Seeds the counter from the event's Duration, so 1 minute 30 seconds gives 90.
            TalkTimeSeconds = (int)Duration.TotalSeconds;
        }

        public Queue Parent { get; set; }
        public int TalkTimeSeconds { get; set; }
        /// <summary>
        /// The local time of day when this object is created. StartTalkTimeTimer later uses it to
        /// add the delay before the timer began.
        /// </summary>
        public TimeSpan CallJoinTime { get; set; } = DateTime.Now.TimeOfDay;
        /// <summary>
        /// True while a timer is running. It blocks a second timer and ends the running one once
        /// cleared.
        /// </summary>
        bool talkTimeIsShowingFlag { get; set; }

        public string formattedtalktime;
        public string FormattedTalkTime { get => formattedtalktime; set => SetProperty(ref formattedtalktime, value); }

        /// <summary>
        /// Does nothing when the setting is off, a timer is already running, or the queue detail
        /// page is not showing. Otherwise it catches up on the seconds missed since creation and
        /// then ticks once per second.
        /// </summary>
        public void StartTalkTimeTimer()
        {
            if (!Settings.ShowWaitingInQueue)
                return;

            if (talkTimeIsShowingFlag)
                return;

            if (RA.L.IsQueueDetailPageAppearingFlag)
            {
                talkTimeIsShowingFlag = true;
                // A caller joining with 90 seconds whose timer starts 5 seconds after creation
                // begins counting at 95.
                TalkTimeSeconds += (int)(DateTime.Now.TimeOfDay - CallJoinTime).TotalSeconds;

                // Device.StartTimer repeats while the callback returns true. Each tick shows the
                // current total, then adds one second, and the timer stops on the first tick after
                // the flag is cleared.
                Device.StartTimer(TimeSpan.FromSeconds(1), () =>
                {
                    FormattedTalkTime = RA.DT.GetFormatedTimeByTotalSeconds(TalkTimeSeconds);
                    TalkTimeSeconds++;
                    return talkTimeIsShowingFlag;
                });
            }
        }

        /// <summary>
        /// Only clears the flag, so the running timer ends on its next tick instead of at once.
        /// </summary>
        public void StopTalkTimeTimer()
        {
            talkTimeIsShowingFlag = false;
        }
    }

    /// <summary>
    /// Sends call-transfer requests and turns each result into a message for the user. Failure
    /// messages add the response's exception text.
    /// </summary>
    public class TransfercallActionREST : BaseModel
    {
        /// <summary>
        /// Posts the caller's channel and the target number to the transfer endpoint.
        /// </summary>
        public async System.Threading.Tasks.Task<DataResponseResult> Transfer(string attendedNumber, string otherChannel)
        {
            var parameters = new
            {
                channel = otherChannel,
                number = attendedNumber
            };

            var response = await HttpRequestAsync(RA.Uri.GetUriOfTransfer(), HttpMethodType.Post, parameters);
            if (response.IsSuccessDataRetrieved)
            {
                response.ExtraMessage = AppResources.CallTransferredSuccessfullyTo + " " + attendedNumber;
            }
            else
            {
                response.ExtraMessage = AppResources.CallCouldNotBeTransferred + "\n" + response.ExceptionMessage;
            }

            return response;
        }

        /// <summary>
        /// Begins an attended transfer of the given channel to the number. CompleteAttendedTransfer
        /// and CancelAttendedTransfer later identify it by the same number.
        /// </summary>
        public async System.Threading.Tasks.Task<DataResponseResult> AttendedTransferStart(string attendedNumber, string _channel)
        {
            var parameters = new
            {
                channel = _channel,
                number = attendedNumber
            };

            var response = await HttpRequestAsync(RA.Uri.GetUriOfAttendedTransferStart(), HttpMethodType.Post, parameters);
            if (response.IsSuccessDataRetrieved)
            {
                response.ExtraMessage = AppResources.AttendantTransferDoneSuccessfully;
            }
            else
            {
                response.ExtraMessage = AppResources.AttendantTransferCouldNotBeStartedWith + " " + attendedNumber + ".\n" + response.ExceptionMessage;
            }

            return response;
        }

        /// <summary>
        /// Finishes an attended transfer begun by AttendedTransferStart, sending only the number.
        /// </summary>
        public async System.Threading.Tasks.Task<DataResponseResult> CompleteAttendedTransfer(string attendedNumber)
        {
            var parameters = new
            {
                number = attendedNumber
            };

            var response = await HttpRequestAsync(RA.Uri.GetUriOfCompleteAttendedTransfer(), HttpMethodType.Post, parameters);
            if (response.IsSuccessDataRetrieved)
            {
                response.ExtraMessage = AppResources.CompleteAttendedTransferDoneSuccessfully;
            }
            else
            {
                response.ExtraMessage = AppResources.CompleteAttendedTransferCouldNotBeDone + "\n" + response.ExceptionMessage;
            }

            return response;
        }

        /// <summary>
        /// Abandons an attended transfer begun by AttendedTransferStart, sending only the number.
        /// </summary>
        public async System.Threading.Tasks.Task<DataResponseResult> CancelAttendedTransfer(string attendedNumber)
        {
            var parameters = new
            {
                number = attendedNumber
            };

            var response = await HttpRequestAsync(RA.Uri.GetUriOfCancelAttendedTransfer(), HttpMethodType.Post, parameters);
            if (response.IsSuccessDataRetrieved)
            {
                response.ExtraMessage = AppResources.CancelAttendedTransferDoneSuccessfully;
            }
            else
            {
                response.ExtraMessage = AppResources.CancelAttendedTransferCouldNotBeDone + "\n" + response.ExceptionMessage;
            }

            return response;
        }
    }

    /// <summary>
    /// Turns the logged-in user's permission strings, plus a fixed ID list, into boolean flags for
    /// the UI.
    /// </summary>
    public class AllowedOperations : BaseModel
    {
        /// <summary>
        /// Permission keys passed to LoggedInUser.HasPermission. They must match the backend's
        /// strings exactly, including their spelling.
        /// </summary>
        readonly string ALLOW_ACCESS = "MobilCommunicator.AllowAcces";
        readonly string MEPAGE = "MobilCommunicator.MePage";
        readonly string QUEUES = "MobilCommunicator.Queues";
        readonly string DIALER = "MobilCommunicator.Dialer";
        readonly string STATUS = "MobilCommunicator.Status";
        readonly string MY_CALLER_HISTORY = "MobilCommunicator.MyCallerHistory";
        readonly string OUTGOING_CALLER_ID = "MobilCommunicator.OutGoingCallerID";
        readonly string VOICEMAIL = "MobilCommunicator.Voicemail";
        readonly string SETTINGS_HLR = "MobilCommunicator.Settings.HLR";
        readonly string SETTINGS_VISUAL = "MobilCommunicator.Settings.Visual";
        readonly string SETTINGS_FAVORITES = "MobilCommunicator.Settings.Favorites";
        readonly string SETTINGS_COMPANY_PHONEBOOK = "MobilCommunicator.Settings.CompanyPhonebook";
        readonly string SETTINGS_ADVANCED = "MobilCommunicator.Settings.Advanced";
        readonly string GROUP_SMS = "MobilCommunicator.GroupSMS";
        readonly string SETTINGS_ENDPOINTPAGEACCESS = "MobilCommunicator.Settings.EndpointSettingPage";
        readonly string ADD_OTHERS_TO_QUEUE = "MobilCommunicator.AddOthersToQueue";
        readonly string OTHERS_CALLER_HISTORY = "MobilCommunicator.OthersCallerHistory";
        readonly string CHANGE_OTHERS_PHONEACTION = "MobilCommunicator.ChangeOthersPhoneAction";
        readonly string TRANSFER = "MobilCommunicator.Transferr";
        public readonly string EVENT_VIEWER = "MobilCommunicator.EventViewer";

        public bool HasAllowAccess { get; set; }
        public bool HasMePage { get; set; }
        public bool HasQueues { get; set; }
        public bool HasDialer { get; set; }
        public bool HasStatus { get; set; }
        public bool HasMyCallerHistory { get; set; }
        public bool HasOutGoingCallerID { get; set; }
        public bool HasVoicemail { get; set; }
        public bool HasHLRSettings { get; set; }
        public bool HasVisualSettings { get; set; }
        public bool HasFavoritesSettings { get; set; }
        public bool HasCompanyPhonebookSettings { get; set; }
        public bool HasAdvancedSettings { get; set; }
        public bool HasGroupSMS { get; set; }
        public bool HasEndpointSettingsPageAccess { get; set; }
        public bool HasAddOthersToQueue { get; set; }
        public bool HasOthersCallerHistory { get; set; }
        public bool HasChangeOthersPhoneAction { get; set; }
        public bool HasTransfer { get; set; }
        public bool HasEventViewer { get; set; }

        /// <summary>
        /// A null RA.L or LoggedInUser makes the comparison false, so a missing user has no
        /// permissions. The comparison also turns the nullable result into a plain bool.
        /// </summary>
        public bool HasPermission(string allowedOperation) => RA.L?.LoggedInUser?.HasPermission(allowedOperation) == true ? true : false;

        /// <summary>
        /// Only ever sets flags to true. Calling it again for a user with fewer rights leaves
        /// earlier true values in place. Each flag raises its own change because the
        /// auto-properties do not notify.
        /// </summary>
        public void InitializePermissions()
        {
            if (HasPermission(ALLOW_ACCESS))
            {
                HasAllowAccess = true;
                RaisePropertyChanged(nameof(HasAllowAccess));
            }
            if (HasPermission(MEPAGE))
            {
                HasMePage = true;
                RaisePropertyChanged(nameof(HasMePage));
            }
            if (HasPermission(QUEUES))
            {
                HasQueues = true;
                RaisePropertyChanged(nameof(HasQueues));
            }
            if (HasPermission(DIALER))
            {
                HasDialer = true;
                RaisePropertyChanged(nameof(HasDialer));
            }
            if (HasPermission(STATUS))
            {
                HasStatus = true;
                RaisePropertyChanged(nameof(HasStatus));
            }
            if (HasPermission(MY_CALLER_HISTORY))
            {
                HasMyCallerHistory = true;
                RaisePropertyChanged(nameof(HasMyCallerHistory));
            }
            if (HasPermission(OUTGOING_CALLER_ID))
            {
                HasOutGoingCallerID = true;
                RaisePropertyChanged(nameof(HasOutGoingCallerID));
            }
            if (HasPermission(VOICEMAIL))
            {
                HasVoicemail = true;
                RaisePropertyChanged(nameof(HasVoicemail));
            }
            if (HasPermission(SETTINGS_HLR))
            {
                HasHLRSettings = true;
                RaisePropertyChanged(nameof(HasHLRSettings));
            }
            if (HasPermission(SETTINGS_VISUAL))
            {
                HasVisualSettings = true;
                RaisePropertyChanged(nameof(HasVisualSettings));
            }
            if (HasPermission(SETTINGS_FAVORITES))
            {
                HasFavoritesSettings = true;
                RaisePropertyChanged(nameof(HasFavoritesSettings));
            }
            if (HasPermission(SETTINGS_COMPANY_PHONEBOOK))
            {
                HasCompanyPhonebookSettings = true;
                RaisePropertyChanged(nameof(HasCompanyPhonebookSettings));
            }
            if (HasPermission(SETTINGS_ADVANCED))
            {
                HasAdvancedSettings = true;
                RaisePropertyChanged(nameof(HasAdvancedSettings));
            }

            // Endpoint settings access and the event viewer depend on the user's ID being in
            // IdListForHardcodedAdmins, not on a permission string. This line needs LoggedInUser
            // to be set.
            var hasHardcodedAdmins = IdListForHardcodedAdmins.Any(x => RA.L.LoggedInUser.ID == x);

            if (hasHardcodedAdmins)
            {
                HasEndpointSettingsPageAccess = true;
                RaisePropertyChanged(nameof(HasEndpointSettingsPageAccess));
            }
            if (HasPermission(ADD_OTHERS_TO_QUEUE))
            {
                HasAddOthersToQueue = true;
                RaisePropertyChanged(nameof(HasAddOthersToQueue));
            }

            if (HasPermission(OTHERS_CALLER_HISTORY))
            {
                HasOthersCallerHistory = true;
                RaisePropertyChanged(nameof(HasOthersCallerHistory));
            }
            if (HasPermission(TRANSFER))
            {
                HasTransfer = true;
                RaisePropertyChanged(nameof(HasTransfer));
            }
            if (hasHardcodedAdmins)
            {
                HasEventViewer = true;
                RaisePropertyChanged(nameof(HasEventViewer));
            }
            if (HasPermission(GROUP_SMS))
            {
                HasGroupSMS = true;
                RaisePropertyChanged(nameof(HasGroupSMS));
            }
            if (HasPermission(CHANGE_OTHERS_PHONEACTION))
            {
                HasChangeOthersPhoneAction = true;
                RaisePropertyChanged(nameof(HasChangeOthersPhoneAction));
            }
        }

        /// <summary>
        /// User IDs checked in InitializePermissions. A match grants the endpoint settings page and
        /// the event viewer.
        /// </summary>
        public static IList<int> IdListForHardcodedAdmins { get; } = new List<int>()
        {
            80359,
            73295,
            29029,
            29027,
            6708,
            22540,
            7550,
            72344,
            74975,
            12938,
            10374,
            7743,
            7742,
            19970,
            28341,
            28495,
            29494,
            5826,
            74821,
            13391,
            23520,
            6583,
            5147,
            72201,
            10402,
            25546,
            53,
            22383,
            53979,
            9254,
            27998,
        };
    }

    /// <summary>
    /// Holds an ID, a name and an access level ID, with an empty constructor plus one that sets all
    /// three.
    /// </summary>
    public class Function
    {
        public Function()
        {

        }

        public Function(int id, string name, int accessLevelId)
        {
            ID = id;
            Name = name;
            AccessLevelID = accessLevelId;
        }

        public int ID { get; set; }
        public string Name { get; set; }
        public int AccessLevelID { get; set; }
    }
}
