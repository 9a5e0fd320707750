using WELVANOR.Services;

namespace WELVANOR.Models
{
    /// <summary>
    /// Downloads one voice message of the box into its local file.
    /// </summary>
    public class DownloadVoiceMessageREST : DownloadVoiceMessage_TEST_REST
    {
        public DownloadVoiceMessageREST(VoicemailBox box, VoiceMessage message) : base(RA.Uri.GetUriOfDownloadVoiceMessage(box.Mailbox, message.ID), message)
        {
        }
    }
}
