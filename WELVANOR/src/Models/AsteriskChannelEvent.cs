/*
 * Base for events tied to one channel; GetExtensionFromChannel pulls the extension part out of
 * Channel.
 */
using System.Text.RegularExpressions;

namespace WELVANOR.Models
{
    public abstract class AsteriskChannelEvent : AsteriskEvent
    {
        public virtual string Channel { get; set; }

        public string GetExtensionFromChannel()
        {
            var ext = "";
            // Example: "SIP/201_5-0000a1" yields "201", while a channel without the underscore and
            // company digits fails to match and returns "".
            Regex regex = new Regex(@"^(?:[a-zA-Z]+\/)?(?:SIP\/|Local\/)?(?<id>[+*#\d]+|phones)(?:@transfer)?(?:@phones)?(?:@ToOriginate)?_(?<companyID>[\d]+)(?:-[0-9a-f;]+)?$");
            Match match = regex.Match(Channel);
            if (match.Success)
            {
                ext = match.Groups["id"].Value;
            }
            return ext;
        }

    }
}
