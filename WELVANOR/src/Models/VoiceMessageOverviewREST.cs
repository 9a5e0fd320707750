/*
 * Fetches a box's message overview from a URI built from its company and mailbox.
 */
namespace WELVANOR.Models
{
    public class VoiceMessageOverviewREST : Model<VoiceMessageOverview>
    {
        public VoiceMessageOverviewREST(VoicemailBox box) : base(RA.Uri.GetUriOfVoiceMessages(box.Company, box.Mailbox))
        {
        }
    }
}
