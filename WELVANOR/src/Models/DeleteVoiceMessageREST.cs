using WELVANOR.Services;

namespace WELVANOR.Models
{
    /// <summary>
    /// Deletes one voice message of the box on the server, then its local file.
    /// </summary>
    public class DeleteVoiceMessageREST : DeleteVoiceMessage_TEST_REST
    {
        public DeleteVoiceMessageREST(VoicemailBox box, VoiceMessage message) : base(RA.Uri.GetUriOfDeleteVoiceMessage(box.Company, box.Mailbox, message.ID), message)
        {
        }
    }
}
