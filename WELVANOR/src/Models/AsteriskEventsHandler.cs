/*
 * Reads a batch of JSON events, maps each event's "Type" field to a class of that name in the
 * namespace of BaseModel, deserializes it and applies it to the view models reached through RA.L:
 * queues, contacts, phone activity and transfer tracking. Many branches look up the affected
 * contact or queue, change it only when the lookup found one, and still pass the event on to the
 * phone activity view model. During the batch, two dictionaries count recognized and unrecognized
 * event types. The counts are logged after the loop and then emptied by Clear, so each call
 * reports only its own batch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELVANOR.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WELVANOR.Base;
using Xamarin.Forms;

namespace WELVANOR.Models
{
    /// <summary>
    /// Apart from the two counters, which are reset at the end of every InterpretJArryData call, no
    /// state is kept here between batches; all event effects land in the RA.L view models.
    /// </summary>
    public class AsteriskEventsHandler : BaseNotifier
    {
        LogHelper log = LogHelper.CreateTagInstance("AsteriskEventsHandler", LogTagType.AsterisksEvent);

        /// <summary>
        /// Counts, per type name, the events in the current batch whose type resolved to a class;
        /// for example, three QueueJoinEvent entries give "QueueJoinEvent" → 3, whether or not a
        /// branch below reacts to that type.
        /// </summary>
        public Dictionary<string, int> HandledEventLog { get; set; } = new Dictionary<string, int>();
        /// <summary>
        /// Counts type names that did not resolve to a class, in the same way; only logged, as a
        /// warning, when not empty.
        /// </summary>
        public Dictionary<string, int> MissedEventLog { get; set; } = new Dictionary<string, int>();

        /// <summary>
        /// Only the first element of the outer array is read, and its children are taken as the
        /// event objects, in order; an empty outer array makes jArray[0] throw.
        /// </summary>
        public void InterpretJArryData(JArray jArray)
        {
            log.Info(" ----------- Trying to interpret JArray data -----------");

            foreach (JObject jObject in jArray[0].Children<JObject>())
            {
                String type = (String)jObject["Type"];

                // Type.GetType with a name that is not assembly-qualified searches only the
                // calling assembly and the core library, so for example "QueueJoinEvent" becomes
                // WELVANOR.Models.QueueJoinEvent and resolves only if that class exists in this
                // assembly; otherwise the event is counted as missed and skipped.
                Type castable = Type.GetType(typeof(BaseModel).Namespace + "." + type);
                if (castable == null)
                {
                    AddLogEvent(MissedEventLog, type, 1);
                    continue;
                }
                else
                {
                    // Any class in the namespace counts as handled, for example CallHistoryItem,
                    // even though no branch below acts on it.
                    AddLogEvent(HandledEventLog, type, 1);
                }

                // Deserialized with default Newtonsoft settings into the resolved class; the
                // logged text is that class's ToString.
                object asteriskEvent = jObject.ToObject(castable);
                log.Info(asteriskEvent.ToString());

                // Empties queue events, phone activity and contacts, so events later in this or
                // following batches rebuild them from nothing.
                if (castable == typeof(ClearStateEvent))
                {
                    RA.L.QueuesViewModel.ClearAsteriskEvents();
                    RA.L.PhonesActivityViewModel.Clear();
                    RA.L.ContactsViewModel.Clear();
                }
                else if (castable == typeof(CompleteStateEndEvent))
                {
                    RaiseDataLoadCompleted();
                    // If RA.A.IsAsteriskInitializing is still true after the loop,
                    // AsteriskInitialized is sent a second time after the loop.
                    MessagingCenter.Send(RA.A, MessagingCenterHelper.AsteriskInitialized);
                }
                else if (castable == typeof(QueueJoinEvent))
                {
                    QueueJoinEvent e = (QueueJoinEvent)asteriskEvent;

                    // Looked up before the queue; a null result is still passed to the phone
                    // activity update.
                    Mivonixem mivonixem = RA.L.ContactsViewModel.Contacts.FindMivonixem(e.CallerID, log);

                    // The queue change is skipped when ValueOf gives null, but the phone activity
                    // update below still runs.
                    Queue queue = RA.L.QueuesViewModel.QueueDictionary.ValueOf(e.Queue, log);
                    if (queue != null)
                    {
                        queue.Add(e);
                    }

                    RA.L.PhonesActivityViewModel.Update(e.GetExtensionFromChannel(), e, mivonixem);
                }
                else if (castable == typeof(QueueLeaveEvent))
                {
                    QueueLeaveEvent e = (QueueLeaveEvent)asteriskEvent;

                    Queue queue = RA.L.QueuesViewModel.QueueDictionary.ValueOf(e.Queue, log);
                    if (queue != null)
                    {
                        // Leaving a queue sets it Available again, undoing the Busy state a
                        // QueueSpeaking CallEvent puts on it.
                        queue.QueueState = QueueState.Available;
                        queue.Remove(e);
                    }

                    RA.L.PhonesActivityViewModel.Update(e.GetExtensionFromChannel(), e);
                }
                else if (castable == typeof(QueueMemberAddedEvent))
                {
                    QueueMemberAddedEvent e = (QueueMemberAddedEvent)asteriskEvent;

                    Queue queue = RA.L.QueuesViewModel.QueueDictionary.ValueOf(e.Queue, log);
                    if (queue != null)
                    {
                        queue.Add(e);
                    }
                }
                else if (castable == typeof(QueueMemberRemovedEvent))
                {
                    QueueMemberRemovedEvent e = (QueueMemberRemovedEvent)asteriskEvent;

                    Queue queue = RA.L.QueuesViewModel.QueueDictionary.ValueOf(e.Queue, log);
                    if (queue != null)
                    {
                        queue.Remove(e);
                    }
                }
                else if (castable == typeof(QueueMemberUpdatedEvent))
                {
                    QueueMemberUpdatedEvent asteriskQueueMemberUpdatedEvent = (QueueMemberUpdatedEvent)asteriskEvent;

                    Queue queue = RA.L.QueuesViewModel.QueueDictionary.ValueOf(asteriskQueueMemberUpdatedEvent.Queue, log);
                    if (queue != null)
                    {
                        queue.Update(asteriskQueueMemberUpdatedEvent);
                    }
                }
                else if (castable == typeof(QueueStatusEvent))
                {
                    QueueStatusEvent e = (QueueStatusEvent)asteriskEvent;

                    Queue queue = RA.L.QueuesViewModel.QueueDictionary.ValueOf(e.Queue, log);
                    if (queue != null)
                    {
                        // Keeps the latest status event on the queue, then recounts its states
                        // from it.
                        queue.QueueStatusEvent = e;
                        queue.RefreshStatesCount();
                    }
                }
                else if (castable == typeof(DNDOffEvent))
                {
                    DNDOffEvent e = (DNDOffEvent)asteriskEvent;

                    Mivonixem mivonixem = RA.L.ContactsViewModel.Contacts.FindMivonixem(e.Extension, log);
                    if (mivonixem != null)
                    {
                        // Sets Online whatever the previous state was, so for example a Speaking
                        // contact becomes Online.
                        mivonixem.State = MivonixemState.Online;
                        mivonixem.PreviousAsteriskEvent = e;
                    }

                    RA.L.QueuesViewModel.RefreshStatesCount();
                    RA.L.PhonesActivityViewModel.Update(e.Extension, e, mivonixem);
                }
                else if (castable == typeof(DNDOnEvent))
                {
                    DNDOnEvent e = (DNDOnEvent)asteriskEvent;

                    Mivonixem mivonixem = RA.L.ContactsViewModel.Contacts.FindMivonixem(e.Extension, log);
                    if (mivonixem != null)
                    {
                        // While a contact is in DND, the pause branches below change neither its
                        // State nor its PreviousAsteriskEvent.
                        mivonixem.State = MivonixemState.DND;
                        mivonixem.PreviousAsteriskEvent = e;
                    }

                    RA.L.QueuesViewModel.RefreshStatesCount();
                    RA.L.PhonesActivityViewModel.Update(e.Extension, e, mivonixem);
                }
                else if (castable == typeof(CfwdOffEvent))
                {
                    CfwdOffEvent e = (CfwdOffEvent)asteriskEvent;

                    Mivonixem mivonixem = RA.L.ContactsViewModel.Contacts.FindMivonixem(e.Extension, log);
                    if (mivonixem != null)
                    {
                        // Forwarding and dual-call events only set these values; they do no state
                        // recount and no phone activity update.
                        mivonixem.CfwdValue = null;
                    }
                }
                else if (castable == typeof(CfwdOnEvent))
                {
                    CfwdOnEvent e = (CfwdOnEvent)asteriskEvent;

                    Mivonixem mivonixem = RA.L.ContactsViewModel.Contacts.FindMivonixem(e.Extension, log);
                    if (mivonixem != null)
                    {
                        mivonixem.CfwdValue = e.Value;
                    }
                }
                else if (castable == typeof(DualOffEvent))
                {
                    DualOffEvent e = (DualOffEvent)asteriskEvent;

                    Mivonixem mivonixem = RA.L.ContactsViewModel.Contacts.FindMivonixem(e.Extension, log);
                    if (mivonixem != null)
                    {
                        mivonixem.DualCallValue = null;
                    }
                }
                else if (castable == typeof(DualOnEvent))
                {
                    DualOnEvent e = (DualOnEvent)asteriskEvent;

                    Mivonixem mivonixem = RA.L.ContactsViewModel.Contacts.FindMivonixem(e.Extension, log);
                    if (mivonixem != null)
                    {
                        mivonixem.DualCallValue = e.Value;
                    }
                }
                else if (castable == typeof(NOCOffEvent))
                {
                    NOCOffEvent e = (NOCOffEvent)asteriskEvent;

                    Mivonixem mivonixem = RA.L.ContactsViewModel.Contacts.FindMivonixem(e.Extension, log);
                    if (mivonixem != null)
                    {
                        // With no previous event, a later EndEvent can no longer match a CallEvent
                        // and leaves State unchanged.
                        mivonixem.PreviousAsteriskEvent = null;
                    }
                }
                else if (castable == typeof(NOCOnEvent))
                {
                    NOCOnEvent e = (NOCOnEvent)asteriskEvent;

                    Mivonixem mivonixem = RA.L.ContactsViewModel.Contacts.FindMivonixem(e.Extension, log);
                    if (mivonixem != null)
                    {
                            // Replacing the previous event with the NOC event likewise stops a
                            // later EndEvent from restoring the pre-call state.
                            mivonixem.PreviousAsteriskEvent = e;
                    }
                }
                else if (castable == typeof(PauseOffEvent))
                {
                    PauseOffEvent e = (PauseOffEvent)asteriskEvent;

                    Mivonixem mivonixem = RA.L.ContactsViewModel.Contacts.FindMivonixem(e.Extension, log);
                    // The DND check keeps pause events from taking a contact out of DND; the
                    // activity update runs either way.
                    if (mivonixem != null && mivonixem.State != MivonixemState.DND)
                    {
                        mivonixem.State = MivonixemState.Online;
                        mivonixem.PreviousAsteriskEvent = e;
                    }

                    RA.L.PhonesActivityViewModel.Update(e.Extension, e, mivonixem);
                }
                else if (castable == typeof(PauseOnEvent))
                {
                    PauseOnEvent e = (PauseOnEvent)asteriskEvent;

                    Mivonixem mivonixem = RA.L.ContactsViewModel.Contacts.FindMivonixem(e.Extension, log);
                    if (mivonixem != null && mivonixem.State != MivonixemState.DND)
                    {
                        mivonixem.State = MivonixemState.Paused;
                        mivonixem.PreviousAsteriskEvent = e;
                    }


                    RA.L.PhonesActivityViewModel.Update(e.Extension, e, mivonixem);

                }
                else if (castable == typeof(CallEvent))
                {
                    CallEvent e = (CallEvent)asteriskEvent;

                    // Only QueueSpeaking calls mark a queue Busy, with ForeignID used as the queue
                    // key.
                    if (e.CallType == SpeakingEnum.QueueSpeaking)
                    {
                        Queue queue = RA.L.QueuesViewModel.QueueDictionary.ValueOf(e.ForeignID, log);
                        if (queue != null)
                        {
                            queue.QueueState = QueueState.Busy;
                        }
                    }

                    Mivonixem mivonixem = RA.L.ContactsViewModel.Contacts.FindMivonixem(e.Extension, log);
                    // Looked up without the log; it may be null and is passed on as-is.
                    Mivonixem otherMivonixem = RA.L.ContactsViewModel.Contacts.FindMivonixem(e.OtherNumber);
                    // Call types not listed in GetMivonixemState give Unknown.
                    MivonixemState state = GetMivonixemState(e.CallType);                   

                    if (mivonixem != null)
                    {
                        // Overwrites any state, including DND or Paused; for example, a DND
                        // contact receiving a QueueRinging call becomes Ringing.
                        mivonixem.State = state;
                        mivonixem.PreviousAsteriskEvent = e;
                    }

                    RA.L.QueuesViewModel.RefreshStatesCount();

                    // Transfer tracking runs only when the allowed operations include transfer,
                    // for both call and end events.
                    if (RA.AllowedOperations.HasTransfer)
                    {
                        RA.L.TransfercallHandler.TrackCallEvent(e, mivonixem, otherMivonixem);
                    }

                    RA.L.PhonesActivityViewModel.Update(e.Extension, e, mivonixem, otherMivonixem, e.Name, e.Extension, e.OtherName, e.OtherNumber);
                }
                else if (castable == typeof(EndEvent))
                {
                    EndEvent e = (EndEvent)asteriskEvent;

                    Mivonixem mivonixem = RA.L.ContactsViewModel.Contacts.FindMivonixem(e.Extension, log);
                    Mivonixem otherMivonixem = RA.L.ContactsViewModel.Contacts.FindMivonixem(e.OtherNumber);

                    if (mivonixem != null)
                    {
                        // The pre-call state from StateStack is restored only when the previous
                        // event is exactly a CallEvent, not a subclass, and is on the same
                        // channel. An EndEvent for another channel, or one after a DND or pause
                        // event replaced the previous event, leaves State as it is.
                        if (mivonixem.PreviousAsteriskEvent?.GetType() == typeof(CallEvent) && (mivonixem.PreviousAsteriskEvent as CallEvent).Channel == e.Channel)
                        {
                            mivonixem.State = mivonixem.StateStack.LastStateBeforeCall;
                            mivonixem.PreviousAsteriskEvent = null;
                        }
                    }

                    RA.L.QueuesViewModel.RefreshStatesCount();

                    if (RA.AllowedOperations.HasTransfer)
                    {
                        RA.L.TransfercallHandler.TrackEndEvent(e, mivonixem, otherMivonixem);
                    }

                    RA.L.PhonesActivityViewModel.Update(e.Extension, e, mivonixem);
                }
                else if (castable == typeof(PeerStateEvent))
                {
                    PeerStateEvent e = (PeerStateEvent)asteriskEvent;

                    Mivonixem mivonixem = RA.L.ContactsViewModel.Contacts.FindMivonixem(e.Extension, log);
                    if (mivonixem != null)
                    {
                        // Connected only lifts Offline to Online, so a Speaking or DND contact
                        // keeps its state; PeerState values not listed leave State unchanged.
                        switch (e.State)
                        {
                            case PeerState.Connected:
                                if (mivonixem.State == MivonixemState.Offline)
                                {
                                    mivonixem.State = MivonixemState.Online;
                                }
                                break;
                            case PeerState.NotConnected:
                                mivonixem.State = MivonixemState.Offline;
                                break;
                            case PeerState.BadConnection:
                                mivonixem.State = MivonixemState.Unknown;
                                break;
                        }
                    }
                    RA.L.QueuesViewModel.RefreshStatesCount();
                    RA.L.PhonesActivityViewModel.Update(e.Extension, e, mivonixem);
                }
               else if (castable == typeof(HoldOffEvent))
                {
                }
				else if (castable == typeof(HoldOnEvent))
				{
				}
				else if (castable == typeof(MusicOnHoldOnEvent))
				{
				}
				else if (castable == typeof(MusicOnHoldOffEvent))
				{
				}
			}

            // Sent after every batch for as long as initialization is flagged, not only when a
            // CompleteStateEndEvent arrived.
            if (RA.A.IsAsteriskInitializing)
            {
                MessagingCenter.Send(RA.A, MessagingCenterHelper.AsteriskInitialized);
            }

            // Each KeyValuePair prints as "[name, count]", one per line, for example
            // "[QueueJoinEvent, 3]".
            log.Info(" Handled events:\n" + String.Join("\n", HandledEventLog.ToArray()));
            if (MissedEventLog.Count > 0)
            {
                log.Warn(" Missed events:\n" + String.Join("\n", MissedEventLog.ToArray()));
            }
            log.Info(" ----------- JArray data interpreted successfully -----------\n\n\n");

            // Empties both counters so the next batch starts from zero.
            Clear();
        }

        /// <summary>
        /// QueueRinging maps to Ringing, and DialingReceived, QueueSpeaking, RingingCall and
        /// Speaking all map to Speaking.
        /// </summary>
        private MivonixemState GetMivonixemState(SpeakingEnum callType)
        {
            MivonixemState state = MivonixemState.Unknown;
            switch (callType)
            {
                case SpeakingEnum.QueueRinging:
                    state = MivonixemState.Ringing;
                    break;
                case SpeakingEnum.DialingReceived:
                case SpeakingEnum.QueueSpeaking:
                case SpeakingEnum.RingingCall:
                case SpeakingEnum.Speaking:
                    state = MivonixemState.Speaking;
                    break;
            }

            return state;
        }

        public void Clear()
        {
            this.HandledEventLog.Clear();
            this.MissedEventLog.Clear();
        }

        /// <summary>
        /// TryGetValue leaves 0 when the key is absent, so the first call adds the key and later
        /// calls add to it; with value 1, calls give 1, then 2, then 3.
        /// </summary>
        public static void AddLogEvent(Dictionary<string, int> dictionary, string key, int value)
        {
            int oldValue = 0;
            dictionary.TryGetValue(key, out oldValue);

            if (oldValue == 0)
            {
                dictionary.Add(key, value);
            }
            else
            {
                dictionary[key] = oldValue + value;
            }
        }
    }
}
