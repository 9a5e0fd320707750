/*
 * Call-history entry seen from a queue. Interprete compares the queue ID with To and From to
 * choose a direction and the other party. It resolves that party to a known Mivonixem or a
 * placeholder.
 */
namespace WELVANOR.Models
{
    public class QueueCallHistoryItem : CallHistoryItem
    {
        public Queue Queue { get; set; }
        public string CallTime { get; set; }
        /// <summary>
        /// A missing CallTime shows as "00:00:00".
        /// </summary>
        public override string FormatedTalkTime => CallTime ?? "00:00:00";
        public override string FormatedTime => Starttime.ToString(WELVANOR.Helpers.Settings.TimeFormat);

        public override void Interprete() {
            // Runs before the branches below that read CallState.
            InterpreteState();

            // The queue was called: NoAnswer becomes Missed, Busy becomes Rejected, anything else
            // Incoming, and the caller (From) is the other party.
            if (Queue.QueueID == To) {
                if (CallState == CallHistoryState.NoAnswer) {
                    CallStateDirection = CallHistoryStateDirection.Missed;
                }
                else if (CallState == CallHistoryState.Busy) {
                    CallStateDirection = CallHistoryStateDirection.Rejected;
                }
                else {
                    CallStateDirection = CallHistoryStateDirection.Incoming;
                }
                OtherNumber = From;
                OtherMivonixem = RA.L.ContactsViewModel.Contacts.FindMivonixem(From);
                OtherMivonixemTitle = From + " " + FromSubscriber;
            }
            else if (Queue.QueueID == From) {
                if (CallState == CallHistoryState.NoAnswer) {
                    CallStateDirection = CallHistoryStateDirection.Missed;
                }
                else if (CallState == CallHistoryState.Busy) {
                    CallStateDirection = CallHistoryStateDirection.Rejected;
                }
                else {
                    CallStateDirection = CallHistoryStateDirection.Outgoing;
                }
                OtherNumber = To;
                OtherMivonixem = RA.L.ContactsViewModel.Contacts.FindMivonixem(To);
                OtherMivonixemTitle = To + " " + ToSubscriber;
            }

            if (OtherMivonixem != null){
                // A known number's title uses the contact's own number and name instead of the
                // subscriber text.
                OtherMivonixemTitle = OtherMivonixem.MobileOrExtension + " " + OtherMivonixem.Name;
                OtherMivonixemStateVisibility = true;
                return;
            }
            // Unknown numbers get a placeholder Mivonixem so bindings never see null, with the
            // presence indicator hidden.
            if(OtherMivonixem == null) {
                OtherMivonixemStateVisibility = false;
                OtherMivonixem = new Mivonixem(OtherNumber, OtherMivonixemTitle, PhoneType.Unknown);
                OtherMivonixem.State = MivonixemState.Unknown;
            }
        }
    }
}
