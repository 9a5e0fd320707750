/*
 * Requests the voice mailbox overview from a fixed backend URI, with all request handling left to
 * the base model.
 */
using WELVANOR.Services;

namespace WELVANOR.Models.Voicemail
{
    public class VoiceMessageOverview_TEST_REST : Model<VoiceMessageOverview>
    {
        public VoiceMessageOverview_TEST_REST() : base(
            BackendDataUri.Instance.GetUriOfVoiceMailBoxes_TEST())
        {
        }
    }
}
