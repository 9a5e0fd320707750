/*
 * Keeps one entry per phone key from incoming call-center events, counts the entries by state and
 * event type, and exposes a filtered view for binding. Each Update overload except the queue-leave
 * one goes through GetEntry. GetEntry returns null when the feature is off or the calling number
 * is empty; otherwise it finds or creates the entry and stamps the latest event on it. The
 * overload then writes a Summary and calls Refresh, which recounts every category and rebuilds
 * FilteredCollection from the selected flags and FilterText. Dictionary and Collection are meant
 * to hold the same entries, so every add and removal shown touches both.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using WELVANOR.Helpers;
using WELVANOR.Models;
using WELVANOR.Resx;

namespace WELVANOR.ViewModels
{
    public class PhonesActivityViewModel : BaseViewModel
    {
        LogHelper log = LogHelper.CreateTagInstance("PhonesActivityViewModel", LogTagType.PhonesActivity);

        /// <summary>
        /// Collection keeps entries in the order they were added and is what Refresh counts and
        /// filters. Dictionary gives lookup by entry key. Both must change together.
        /// </summary>
        public List<PhoneActivityEntry> Collection { get; set; } = new List<PhoneActivityEntry>();
        public Dictionary<string, PhoneActivityEntry> Dictionary { get; set; } = new Dictionary<string, PhoneActivityEntry>();

        /// <summary>
        /// Starts empty, so the view shows nothing until Refresh runs with the page-appearing flag
        /// set.
        /// </summary>
        private IQueryable<PhoneActivityEntry> filteredcollection = Enumerable.Empty<PhoneActivityEntry>().AsQueryable();

        public PhonesActivityViewModel()
        {
            // Read once here. A later change to the setting has no effect unless this property is
            // set again.
            IsPhonesActivityEnabled = Settings.IsPhonesActivityEnabled;
            RefreshCommand = new Command((sender) => { Refresh(); });
        }

        public IQueryable<PhoneActivityEntry> FilteredCollection
        {
            get { return filteredcollection; }
            set
            {
                SetProperty(ref filteredcollection, value);
            }
        }

        /// <summary>
        /// Not a notifying property, so a new value only takes effect on the next Refresh.
        /// </summary>
        public string FilterText { get; set; }
        public ICommand RefreshCommand { get; set; }

        /// <summary>
        /// Copied onto every entry GetEntry touches. While set, Refresh still updates the counters
        /// but leaves FilteredCollection as it was.
        /// </summary>
        public bool FreezeFlag { get; set; } = false;
        public bool IsPhonesActivityEnabled { get; set; } = false;
        /// <summary>
        /// When true, the view is every entry and the category flags below are ignored. When false,
        /// the view is the union of the categories whose flag is set, which is empty if none is
        /// set.
        /// </summary>
        public bool AllFlag { get; set; } = false;
        public bool UnknownFlag { get; set; } = false;
        public bool OnlineFlag { get; set; } = false;
        public bool OfflineFlag { get; set; } = false;
        public bool DNDFlag { get; set; } = false;
        public bool PauseFlag { get; set; } = false;
        public bool RingingFlag { get; set; } = false;
        public bool SpeakingFlag { get; set; } = false;
        public bool QueueJoiningFlag { get; set; } = false;
        public bool QueueSpeakingFlag { get; set; } = false;
        public bool UnknownSpeakingFlag { get; set; } = false;

        /// <summary>
        /// Each counter holds the count from the last Refresh that got past its early return. Clear
        /// sets them all back to zero.
        /// </summary>
        private int all = 0;
        public int All
        {
            get { return all; }
            set
            {
                SetProperty(ref all, value);
            }
        }

        private int unknown = 0;
        public int Unknown
        {
            get { return unknown; }
            set
            {
                SetProperty(ref unknown, value);
            }
        }

        private int online = 0;
        public int Online
        {
            get { return online; }
            set
            {
                SetProperty(ref online, value);
            }
        }

        private int offline = 0;
        public int Offline
        {
            get { return offline; }
            set
            {
                SetProperty(ref offline, value);
            }
        }

        private int dnd = 0;
        public int DND
        {
            get { return dnd; }
            set
            {
                SetProperty(ref dnd, value);
            }
        }

        private int pause = 0;
        public int Pause
        {
            get { return pause; }
            set
            {
                SetProperty(ref pause, value);
            }
        }

        private int ringing = 0;
        public int Ringing
        {
            get { return ringing; }
            set
            {
                SetProperty(ref ringing, value);
            }
        }

        private int speaking = 0;
        public int Speaking
        {
            get { return speaking; }
            set
            {
                SetProperty(ref speaking, value);
            }
        }

        private int queuejoin = 0;
        public int QueueJoining
        {
            get { return queuejoin; }
            set
            {
                SetProperty(ref queuejoin, value);
            }
        }

        private int queuespeaking = 0;
        public int QueueSpeaking
        {
            get { return queuespeaking; }
            set
            {
                SetProperty(ref queuespeaking, value);
            }
        }

        private int unknownspeaking = 0;
        public int UnknownSpeaking
        {
            get { return unknownspeaking; }
            set
            {
                SetProperty(ref unknownspeaking, value);
            }
        }

        private List<string> popupitems;
        public List<string> PopupItems
        {
            get { return popupitems; }
            set
            {
                SetProperty(ref popupitems, value);
            }
        }

        /// <summary>
        /// Returns the entry for this event, or null when the feature is disabled or callingNo is
        /// null or empty. The empty case is logged as Fatal. An existing entry is reused and
        /// overwritten, so an entry only ever reflects the most recent event for its key.
        /// </summary>
        public PhoneActivityEntry GetEntry(string callingNo, AsteriskEvent asteriskEvent, Mivonixem mivonixem)
        {
            if (!IsPhonesActivityEnabled) return null;

            if (string.IsNullOrEmpty(callingNo))
            {
                log.Fatal($"{asteriskEvent?.GetType()} could not be added to collection because it has no extension to be as entryKey \n{asteriskEvent}");
                return null;
            }

            string entryKey = ManipulateEntryKey(callingNo, mivonixem);

            // A null result means no entry has this key yet.
            PhoneActivityEntry theEntry = Dictionary.ValueOf(entryKey);

            if (theEntry == null)
            {
                // An event with no phone information gets a placeholder of Unknown type whose name
                // and number are the key, so counting and titles never see a null mivonixem.
                if (mivonixem == null)
                {
                    // Create text phone if has no phone information
                    mivonixem = new Mivonixem(entryKey, AppResources.Unknown, PhoneType.Unknown)
                    {
                        Number = entryKey
                    };
                }

                theEntry = new PhoneActivityEntry(entryKey, mivonixem)
                {
                    MivonixemTitle = $"{mivonixem.Name} {mivonixem.Mobile_Extension_Or_Extension} {mivonixem.PhoneType}"
                };
                // The Collection add depends on the Dictionary add succeeding, so a key already
                // present never gets a second list item.
                if (Dictionary.TryAdd(entryKey, theEntry))
                {
                    Collection.Add(theEntry);
                }

                log.Info($"\n Added entry: {entryKey}\n{asteriskEvent}");
            }
            else
            {
                log.Info($"\n Updated entry: {entryKey}\n{asteriskEvent}");
            }

            // Set for new and existing entries alike. Refresh counts DND, pause, call and
            // queue-join by AsteriskEventType, so an entry that had DNDOnEvent and then a
            // CallEvent is counted as a call, not as DND.
            theEntry.FreezeFlag = FreezeFlag;
            theEntry.AsteriskEvent = asteriskEvent;
            theEntry.AsteriskEventType = asteriskEvent.GetType();
            theEntry.Detail = $"{entryKey}: {asteriskEvent}";

            return theEntry;
        }

        private string ManipulateEntryKey(string entryKey, Mivonixem mivonixem)
        {
            // Extension phones are keyed by their own Extension rather than the calling number, so
            // every event for that phone lands on the same entry. Any other type, or a null
            // mivonixem, keeps the calling number as the key.
            if (mivonixem?.PhoneType == PhoneType.Extension)
            {
                // For example, callingNo "201" with an Extension phone whose Extension is "101"
                // gives key "101".
                entryKey = mivonixem.Extension;
            }

            return entryKey;
        }

        /// <summary>
        /// Recounts all categories and rebuilds the view. When the flag read from RA.L is false it
        /// does nothing, so counters and view keep their old values until a later call.
        /// </summary>
        public void Refresh()
        {
            if (!RA.L.IsPhonesActivityPageAppearingFlag) return;

            All = Collection.Count;

            // Categories overlap: Unknown uses phone type, Online and Offline use the phone's
            // State, and the rest use the latest event. The counters therefore need not add up to
            // All.
            var unknownQuery = Collection.Where(x => x.Mivonixem.PhoneType == PhoneType.Unknown);
            Unknown = unknownQuery.Count();

            var onlineQuery = Collection.Where(x => x.Mivonixem.State == MivonixemState.Online);
            Online = onlineQuery.Count();

            var offlineQuery = Collection.Where(x => x.Mivonixem.State == MivonixemState.Offline);
            Offline = offlineQuery.Count();

            var dndQuery = Collection.Where(x => x.AsteriskEventType == typeof(DNDOnEvent));
            DND = dndQuery.Count();

            var pauseQuery = Collection.Where(x => x.AsteriskEventType == typeof(PauseOnEvent));
            Pause = pauseQuery.Count();

            // typeof equality matches the exact runtime type only, so the CallEvent casts below
            // only see events whose type is exactly CallEvent. ConferenceSpeaking calls pass this
            // filter but have no counter of their own.
            var speakingQuery = Collection.Where(x => x.AsteriskEventType == typeof(CallEvent));
            var ringingQuery = speakingQuery.Where(x => ((CallEvent)x.AsteriskEvent).CallType == SpeakingEnum.EstablishingCall);
            Ringing = ringingQuery.Count();
            var normalSpeakingQuery = speakingQuery.Where(x => ((CallEvent)x.AsteriskEvent).CallType == SpeakingEnum.NormalSpeaking);
            Speaking = normalSpeakingQuery.Count();

            // Queue joining is counted by event type, while queue speaking is a subset of
            // CallEvent entries.
            var queueJoinQuery = Collection.Where(x => x.AsteriskEventType == typeof(QueueJoinEvent));
            QueueJoining = queueJoinQuery.Count();
            var queueSpeakingQuery = speakingQuery.Where(x => ((CallEvent)x.AsteriskEvent).CallType == SpeakingEnum.QueueSpeaking);
            QueueSpeaking = queueSpeakingQuery.Count();

            var unknownSpeakingQuery = speakingQuery.Where(x => ((CallEvent)x.AsteriskEvent).CallType == SpeakingEnum.UnknownSpeaking);
            UnknownSpeaking = unknownSpeakingQuery.Count();

            // The counters above are already updated; only the view stays frozen.
            if (FreezeFlag)
            {
                return;
            }

            if (!AllFlag)
            {
                // The queries are still deferred and are re-run here. Union drops duplicates, so
                // an entry that is both Online and in DND appears once when both flags are set.
                IQueryable<PhoneActivityEntry> queryResult = Enumerable.Empty<PhoneActivityEntry>().AsQueryable();

                if (UnknownFlag)
                {
                    queryResult = queryResult.Union(unknownQuery);
                }
                if (OnlineFlag)
                {
                    queryResult = queryResult.Union(onlineQuery);
                }
                if (OfflineFlag)
                {
                    queryResult = queryResult.Union(offlineQuery);
                }
                if (DNDFlag)
                {
                    queryResult = queryResult.Union(dndQuery);
                }
                if (PauseFlag)
                {
                    queryResult = queryResult.Union(pauseQuery);
                }
                if (RingingFlag)
                {
                    queryResult = queryResult.Union(ringingQuery);
                }
                if (SpeakingFlag)
                {
                    queryResult = queryResult.Union(normalSpeakingQuery);
                }
                if (QueueJoiningFlag)
                {
                    queryResult = queryResult.Union(queueJoinQuery);
                }
                if (QueueSpeakingFlag)
                {
                    queryResult = queryResult.Union(queueSpeakingQuery);
                }
                if (UnknownSpeakingFlag)
                {
                    queryResult = queryResult.Union(unknownSpeakingQuery);
                }

                FilteredCollection = Filter(queryResult);
            }
            else
            {
                // With AllFlag set, the view is every entry, narrowed only by FilterText.
                FilteredCollection = Filter(Collection.AsQueryable());
            }
        }

        /// <summary>
        /// Narrows a result by FilterText; whitespace-only or empty text returns the input
        /// unchanged. The result stays a deferred query over Collection, so it is evaluated when
        /// the view enumerates it, using the entries and FilterText current at that moment.
        /// </summary>
        public IQueryable<PhoneActivityEntry> Filter(IQueryable<PhoneActivityEntry> queryResult)
        {
            if (string.IsNullOrWhiteSpace(FilterText))
            {
                return queryResult;
            }

            // The search matches without regard to case. An entry whose Detail, MivonixemTitle or
            // Summary is null throws here. An entry added but not yet given a Summary before this
            // runs is one such case.
            return queryResult.Where(x => x.Detail.ToUpper().Contains(FilterText.ToUpper())
                || x.MivonixemTitle.ToUpper().Contains(FilterText.ToUpper())
                || x.Summary.ToUpper().Contains(FilterText.ToUpper())).AsQueryable();
        }

        /// <summary>
        /// Removes the entry from both stores and returns true, or returns false when the key is
        /// not present.
        /// </summary>
        private bool TryRemoveEntry(string entryKey)
        {
            PhoneActivityEntry entry = Dictionary.ValueOf(entryKey);

            if (entry != null)
            {
                Dictionary.Remove(entry.Key);
                Collection.Remove(entry);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only entries present now are changed; entries added later keep their own default.
        /// </summary>
        public void SetPhoneEntryDetailVisibility(bool value)
        {
            foreach (PhoneActivityEntry entry in Collection)
            {
                entry.IsDetailVisible = value;
            }
        }

        public void SetPhoneEntryOtherPhoneVisibility(bool value)
        {
            foreach (PhoneActivityEntry entry in Collection)
            {
                entry.IsOtherPhoneVisible = value;
            }
        }

        /// <summary>
        /// Empties both stores and zeroes every counter, but FilteredCollection is not reassigned
        /// here.
        /// </summary>
        public void Clear()
        {
            Collection.Clear();
            Dictionary.Clear();

            All = 0;
            Unknown = 0;
            Online = 0;
            Offline = 0;
            DND = 0;
            Pause = 0;
            QueueJoining = 0;
            Ringing = 0;
            Speaking = 0;
            QueueSpeaking = 0;
            UnknownSpeaking = 0;
            log.Warn("Phones activity data has cleared");
        }

        /// <summary>
        /// Unlike the DND, pause, call, end and peer-state overloads, this one does not call
        /// AddSummaryRecord.
        /// </summary>
        public void Update(string callingNo, QueueJoinEvent asteriskEvent, Mivonixem mivonixem)
        {
            PhoneActivityEntry theEntry = GetEntry(callingNo, asteriskEvent, mivonixem);
            if (theEntry == null) return;

            theEntry.Summary = $"{IconHelper.I.icon_phone} {IconHelper.I.icon_users_outline} QueueJoinEvent: {asteriskEvent.Queue}";
            theEntry.OtherMivonixem = null;
            Refresh();
        }

        /// <summary>
        /// Looks up callingNo directly, without GetEntry or ManipulateEntryKey and regardless of
        /// IsPhonesActivityEnabled. An entry keyed by an Extension is therefore removed only when
        /// callingNo equals that Extension.
        /// </summary>
        public void Update(string callingNo, QueueLeaveEvent asteriskEvent)
        {
            PhoneActivityEntry theEntry = Dictionary.ValueOf(callingNo);
            if (theEntry != null)
            {
                Dictionary.Remove(theEntry.Key);
                Collection.Remove(theEntry);
            }
            Refresh();
        }

        public void Update(string callingNo, DNDOffEvent asteriskEvent, Mivonixem mivonixem)
        {
            PhoneActivityEntry theEntry = GetEntry(callingNo, asteriskEvent, mivonixem);
            if (theEntry == null) return;

            theEntry.Summary = $"{IconHelper.I.icon_phone} {IconHelper.I.icon_circle_empty} DNDOffEvent";
            // DND and pause have no call direction, so the direction icon and the other party are
            // cleared.
            theEntry.Icon = string.Empty;
            theEntry.OtherMivonixem = null;
            theEntry.AddSummaryRecord();
            Refresh();
        }

        public void Update(string callingNo, DNDOnEvent asteriskEvent, Mivonixem mivonixem)
        {
            PhoneActivityEntry theEntry = GetEntry(callingNo, asteriskEvent, mivonixem);
            if (theEntry == null) return;

            theEntry.Summary = $"{IconHelper.I.icon_phone} {IconHelper.I.icon_minus_circled} DNDOnEvent";
            theEntry.Icon = string.Empty;
            theEntry.OtherMivonixem = null;
            theEntry.AddSummaryRecord();
            Refresh();
        }

        public void Update(string callingNo, PauseOffEvent asteriskEvent, Mivonixem mivonixem)
        {
            PhoneActivityEntry theEntry = GetEntry(callingNo, asteriskEvent, mivonixem);
            if (theEntry == null) return;

            theEntry.Summary = $"{IconHelper.I.icon_phone} {IconHelper.I.icon_circle_empty} PauseOffEvent";
            theEntry.Icon = string.Empty;
            theEntry.OtherMivonixem = null;
            theEntry.AddSummaryRecord();
            Refresh();
        }

        public void Update(string callingNo, PauseOnEvent asteriskEvent, Mivonixem mivonixem)
        {
            PhoneActivityEntry theEntry = GetEntry(callingNo, asteriskEvent, mivonixem);
            if (theEntry == null) return;

            theEntry.Summary = $"{IconHelper.I.icon_phone} {IconHelper.I.icon_circle} PauseOnEvent";
            theEntry.Icon = string.Empty;
            theEntry.OtherMivonixem = null;
            theEntry.AddSummaryRecord();
            Refresh();
        }

        /// <summary>
        /// name and extension replace the title only for phones of Unknown type. A missing other
        /// party becomes an Unknown placeholder so the entry always has an OtherMivonixem after a
        /// call event.
        /// </summary>
        public void Update(string callingNo, CallEvent evnt, Mivonixem mivonixem, Mivonixem otherMivonixem, string name, string extension, string otherName, string otherNumber)
        {
            PhoneActivityEntry theEntry = GetEntry(callingNo, evnt, mivonixem);
            if (theEntry == null) return;

            theEntry.OtherMivonixem = otherMivonixem;

            if (theEntry.Mivonixem.PhoneType == PhoneType.Unknown)
            {
                theEntry.MivonixemTitle = $"{AppResources.Unknown}: {name} - {extension}";
            }

            if (theEntry.OtherMivonixem == null) theEntry.OtherMivonixem = new Mivonixem(otherNumber, null, PhoneType.Unknown)
            {
                Name = $"{AppResources.Unknown}: {otherName}  {otherNumber}",
                Number = otherNumber
            };

            // The direction icon is stored on the entry and also placed between the two parties in
            // the summary text.
            theEntry.Icon = GetIconByDirection(evnt.Direction);
            string text = $" {evnt?.Channel}\n{evnt.Name}:{evnt.Extension} {theEntry.Icon} {evnt.OtherName}:{evnt.OtherNumber}";
            // Any CallType value not listed leaves the previous Summary, but AddSummaryRecord
            // below still records it.
            switch (evnt.CallType)
            {
                case SpeakingEnum.EstablishingCall:
                    theEntry.Summary = $"{IconHelper.I.icon_phone} {IconHelper.I.icon_bell} CallEvent: Ringing {text}"; ;
                    break;
                case SpeakingEnum.UnknownSpeaking:
                    theEntry.Summary = $"{IconHelper.I.icon_phone} {IconHelper.I.icon_info_circled} CallEvent: Unknown-speaking {text}";
                    break;
                case SpeakingEnum.NormalSpeaking:
                    theEntry.Summary = $"{IconHelper.I.icon_phone} {IconHelper.I.icon_bullhorn} CallEvent: Speaking {text}";
                    break;
                case SpeakingEnum.QueueSpeaking:
                    theEntry.Summary = $"{IconHelper.I.icon_phone} {IconHelper.I.icon_users_outline} CallEvent: Queue-speaking {text}";
                    break;
                case SpeakingEnum.ConferenceSpeaking:
                    theEntry.Summary = $"{IconHelper.I.icon_phone} {IconHelper.I.icon_users} CallEvent: Conference-speaking {text}";
                    break;
            }
            theEntry.AddSummaryRecord();
            Refresh();
        }

        /// <summary>
        /// An entry whose phone is of Unknown type is removed entirely when its call ends. Any
        /// other entry stays and shows an end summary with no other party.
        /// </summary>
        public void Update(string callingNo, EndEvent evnt, Mivonixem mivonixem)
        {
            PhoneActivityEntry theEntry = GetEntry(callingNo, evnt, mivonixem);
            if (theEntry == null) return;

            bool removed = false;
            if (theEntry.Mivonixem.PhoneType == PhoneType.Unknown)
            {
                removed = TryRemoveEntry(theEntry.Key);
            }
            if (!removed)
            {
                theEntry.Icon = GetIconByDirection(evnt.Direction);
                string text = $" {evnt?.Channel}\n{evnt.Name}:{evnt.Extension} {theEntry.Icon} {evnt.OtherName}:{evnt.OtherNumber}";
                theEntry.Summary = $"{IconHelper.I.icon_phone} {IconHelper.I.icon_to_end_2} EndEvent: {text}";
                theEntry.OtherMivonixem = null;
                theEntry.AddSummaryRecord();
            }
            Refresh();
        }

        public void Update(string callingNo, PeerStateEvent asteriskEvent, Mivonixem mivonixem)
        {
            PhoneActivityEntry theEntry = GetEntry(callingNo, asteriskEvent, mivonixem);
            if (theEntry == null) return;

            // Only the summary changes; the phone's State, which drives the Online and Offline
            // counts, is not set here.
            theEntry.Summary = $"{IconHelper.I.icon_phone} PeerStateEvent: {asteriskEvent.State.ToString()}";
            theEntry.OtherMivonixem = null;
            theEntry.AddSummaryRecord();
            Refresh();
        }

        /// <summary>
        /// Maps a call direction to an arrow or info icon, and returns an empty string for any
        /// direction outside the three listed. Used by the CallEvent and EndEvent overloads.
        /// </summary>
        private string GetIconByDirection(CallDirection direction)
        {
            string res = string.Empty;
            switch (direction)
            {
                case CallDirection.Unknown:
                    res = IconHelper.I.icon_info_circled;
                    break;
                case CallDirection.IncommingCall:
                    res = IconHelper.I.icon_left;
                    break;
                case CallDirection.OutgoingCall:
                    res = IconHelper.I.icon_right;
                    break;
                default:
                    break;
            }
            return res;
        }
    }
}
