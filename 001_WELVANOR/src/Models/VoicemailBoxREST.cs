namespace WELVANOR.Models
{
    public class VoicemailBoxREST : Model<VoicemailBox>
    {
        public VoicemailBoxREST() : base(RA.Uri.GetUriOfVoiceMailboxes())
        {
        }
    }
}
