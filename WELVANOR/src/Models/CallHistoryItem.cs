/*
 * Holds one call-history record and derives display data from it. Interprete works out which side
 * of the call the user's own numbers are on, sets the direction (incoming, outgoing, missed or
 * rejected) from that and the status, finds the other party among contacts or builds a
 * placeholder, and sets the title shown for them. Start and end dates are shown as Today,
 * Yesterday or a date formatted by settings, computed on first read and cached.
 */
using System;
using System.Linq;
using WELVANOR.Resx;
using WELVANOR.Base;
using WELVANOR.Helpers;

namespace WELVANOR.Models
{
    public class CallHistoryItem : BaseModel
    {
        public int ID { get; set; }
        public int CompanyID { get; set; }
        public string From { get; set; }
        public string FromSubscriber{ get; set; }
        public string To { get; set; }
        public string ToSubscriber { get; set; }
        public DateTime Starttime { get; set; }
        public DateTime Endtime { get; set; }
        /// <summary>
        /// Seconds from Starttime to Endtime; for example, 10:00:00 to 10:01:30 gives 90, which
        /// FormatedTalkTime shows as "00:01:30". The hh format shows only the hours part, so whole
        /// days are dropped.
        /// </summary>
        public double TalkTime { get { return (Endtime - Starttime).TotalSeconds; } }
        public virtual string FormatedTalkTime { get { return TimeSpan.FromSeconds(TalkTime).ToString("hh\\:mm\\:ss"); } }
        public virtual string FormatedTime { get { return Endtime.ToString(WELVANOR.Helpers.Settings.TimeFormat); } }
        public string Status { get; set; }
        public string OtherNumber { get; set; }
        private string othermivonixemtitle;
        public string OtherMivonixemTitle { 
            get { return othermivonixemtitle; }
            set { othermivonixemtitle = value; }
        }

        public bool OtherMivonixemStateVisibility { get; set; } = true;

        public PhonesNumbers PhonesNumbers { get; set; }
        public CallHistoryState CallState { get; set; }
        public CallHistoryStateDirection CallStateDirection { get; set; }
        public Mivonixem OtherMivonixem { get; set; }

        private string formattedstarttime;
        public string FormattedStarttime
        {
            get
            {
                // Computed once; a later change to Starttime, or a change of day, does not update
                // the cached text.
                if (formattedstarttime == null)
                {
                    if (RA.DT.IsEqualByDay(Starttime, DateTime.Today))
                    {
                        formattedstarttime = AppResources.Today;
                    }
                    else if (RA.DT.IsEqualByDay(Starttime, DateTime.Today.AddDays(-1)))
                    {
                        formattedstarttime = AppResources.Yesterday;
                    }
                    else
                    {
                        formattedstarttime = RA.DT.GetDateBySettings(Starttime);
                    }
                }
                
                return formattedstarttime;
            }
        }

        private string formattedendtime;
        public string FormattedEndtime
        {
            get
            {
                // Cached like FormattedStarttime, with the same Today and Yesterday check applied
                // to Endtime.
                if (formattedendtime == null)
                {
                    if (RA.DT.IsEqualByDay(Endtime, DateTime.Today))
                    {
                        formattedendtime = AppResources.Today;
                    }
                    else if (RA.DT.IsEqualByDay(Endtime, DateTime.Today.AddDays(-1)))
                    {
                        formattedendtime = AppResources.Yesterday;
                    }
                    else
                    {
                        formattedendtime = RA.DT.GetDateBySettings(Endtime);
                    }                    
                }

                return formattedendtime;
            }
        }

        public void InterpreteState()
        {
            // Status values other than these three leave CallState unchanged.
            switch (Status)
            {
                case "NO ANSWER":
                    CallState = CallHistoryState.NoAnswer;
                    break;
                case "ANSWERED":
                    CallState = CallHistoryState.Answer;
                    break;
                case "BUSY":
                    CallState = CallHistoryState.Busy;
                    break;
            }
        }

        public virtual void Interprete()
        {
            InterpreteState();

            // PhonesNumbers must be set before this runs. To is checked first, so a call between
            // two of the user's own numbers counts as incoming; if neither side matches, the
            // direction, OtherNumber and title keep their earlier values.
            if (PhonesNumbers.Numbers.Any(x => x == To))
            {
                switch (CallState)
                {
                    // NoAnswer gives Missed and Busy gives Rejected in both directions; Answer or
                    // any other state gives Incoming here and Outgoing below.
                    case CallHistoryState.NoAnswer:
                        CallStateDirection = CallHistoryStateDirection.Missed;
                        break;
                    case CallHistoryState.Busy:
                        CallStateDirection = CallHistoryStateDirection.Rejected;
                        break;
                    default:
                        CallStateDirection = CallHistoryStateDirection.Incoming;
                        break;
                }

                OtherNumber = From;
                OtherMivonixem = RA.L.ContactsViewModel.Contacts.FindMivonixem(From);
                OtherMivonixemTitle = From + " " + FromSubscriber;
            }
            else if (PhonesNumbers.Numbers.Any(x => x == From))
            {
                switch (CallState)
                {
                    case CallHistoryState.NoAnswer:
                        CallStateDirection = CallHistoryStateDirection.Missed;
                        break;
                    case CallHistoryState.Busy:
                        CallStateDirection = CallHistoryStateDirection.Rejected;
                        break;
                    default:
                        CallStateDirection = CallHistoryStateDirection.Outgoing;
                        break;
                }

                OtherNumber = To;
                OtherMivonixem = RA.L.ContactsViewModel.Contacts.FindMivonixem(To);
                OtherMivonixemTitle = To + " " + ToSubscriber;
            }

            if (OtherMivonixem != null)
            {
                OtherMivonixemStateVisibility = true;

                // A found contact's own number and name replace the raw number-and-subscriber
                // title set above.
                OtherMivonixemTitle = OtherMivonixem.MobileOrExtension + " " + OtherMivonixem.Name;
            }
            else if (OtherMivonixem == null)
            {
                OtherMivonixemStateVisibility = false;

                // A placeholder built from the raw number and title, so OtherMivonixem is never
                // null after this; the visibility flag marks that its state has no meaning.
                OtherMivonixem = new Mivonixem(OtherNumber, OtherMivonixemTitle, PhoneType.Unknown);
                OtherMivonixem.State = MivonixemState.Unknown;
            }

            // Runs last, so it overrides both titles above: outgoing calls get the
            // MaskOutgoingCall result whenever IsLoggedInContact is false.
            if (CallStateDirection == CallHistoryStateDirection.Outgoing && !PhonesNumbers.IsLoggedInContact)
            {
                OtherMivonixemTitle = WELVANOR.Helpers.NumberHelper.MaskOutgoingCall(OtherMivonixem.MobileOrExtension, OtherMivonixem.Name);
            }
        }
    }
}
