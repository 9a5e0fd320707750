/*
 * Call data for one channel, holding this side (Extension, Name, Number, Variables) and the other
 * party (OtherChannel, OtherName, OtherNumber, OtherVariables), plus direction, call type and
 * duration. HasExtensionOrNumber checks a string or a Mivonixem against Extension and OtherNumber,
 * and HasChannel checks a channel ID against both sides' channels. The Mivonixem overload goes
 * through the string overload, so both share its null and empty handling.
 */
using System.Collections.Generic;
using WELVANOR.Helpers;

namespace WELVANOR.Models
{
    public class CallEvent : AsteriskChannelEvent
    {
        public override string Channel { get; set; }
        public CallDirection Direction { get; set; }
        public string Extension { get; set; }
        public string Name { get; set; }        
        public string Number { get; set; }
        public Dictionary<string,string> Variables { get; set; }

        public string OtherChannel { get; set; }
        public string OtherName { get; set; }
        private string othernumber;
        /// <summary>
        /// The getter turns null into "", which lets HasExtensionOrNumber call Contains and compare
        /// without a null check.
        /// </summary>
        public string OtherNumber { get { return othernumber ?? ""; } set { othernumber = value; } }
        public SpeakingEnum CallType { get; set; }
        public Dictionary<string, string> OtherVariables { get; set; }

        public TimeSpanAlias Duration { get; set; }

        public string ForeignID { get; set; }

        public bool HasExtensionOrNumber(string numberOrExtension)
        {
            if (string.IsNullOrEmpty(numberOrExtension))
                return false;

            // Input that NumberHelper.IsMobile reports as mobile matches when it occurs anywhere
            // inside Extension or OtherNumber; any other input must equal one of them exactly.
            // Number itself is never checked.
            if (NumberHelper.IsMobile(numberOrExtension))
            {
                if (Extension != null && Extension.Contains(numberOrExtension)) return true;
                if (OtherNumber.Contains(numberOrExtension)) return true;

                return false;
            }
            else
            {
                if (Extension == numberOrExtension) return true;
                if (OtherNumber == numberOrExtension) return true;

                return false;
            }
        }

        /// <summary>
        /// Matches when either the extension or the number of the mivonixem matches.
        /// </summary>
        public bool HasExtensionOrNumber(Mivonixem mivonixem)
        {
            if (mivonixem == null)
                return false;

            if (HasExtensionOrNumber(mivonixem.Extension)) return true;
            if (HasExtensionOrNumber(mivonixem.Number)) return true;

            return false;
        }

        public bool HasChannel(string channelID)
        {
            // Null or empty IDs return false, so an unset Channel or OtherChannel cannot match an
            // empty argument.
            if (string.IsNullOrEmpty(channelID))
                return false;

            if (channelID == Channel) return true;
            if (channelID == OtherChannel) return true;

            return false;
        }
    }
}
