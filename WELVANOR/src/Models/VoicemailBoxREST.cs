using System.Linq;
using Newtonsoft.Json.Linq;

namespace WELVANOR.Models
{
    public class VoicemailBoxREST : Model<VoicemailBox>
    {
        public VoicemailBoxREST() : base(RA.Uri.GetUriOfVoiceMailboxes())
        {
        }

        /// <summary>
        /// GetMailboxes answers the user's boxes as an array: the first is used, and none gives a
        /// null DataModel (voicemail not activated). An error object is parsed as before.
        /// </summary>
        public override JObject OnParsingData(string jsonData)
        {
            var token = JToken.Parse(jsonData);
            return token is JArray boxes ? boxes.FirstOrDefault() as JObject : (JObject)token;
        }

        public override VoicemailBox InterpretDataModel(JObject obj) => obj?.ToObject<VoicemailBox>();
    }
}
