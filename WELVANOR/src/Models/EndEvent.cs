/*
 * Call-end data for one channel, with this side's and the other party's name and number but no
 * other channel or duration. Both HasExtensionOrNumber overloads check against Extension and
 * OtherNumber; the Mivonixem overload tries its Extension, then its Number, and returns true on
 * the first hit.
 */
using System.Collections.Generic;
using WELVANOR.Helpers;

namespace WELVANOR.Models
{
    public class EndEvent : AsteriskChannelEvent
    {
        public override string Channel { get; set; }
        public CallDirection Direction { get; set; }
        public string Extension { get; set; }
        public string Name { get; set; }
        public string Number { get; set; }
        public Dictionary<string, string> Variables { get; set; }
        public string OtherName { get; set; }
        public string OtherNumber { get; set; }

        /// <summary>
        /// Uses the same matching as CallEvent: substring for mobile numbers, exact match
        /// otherwise. OtherNumber must be set.
        /// </summary>
        public bool HasExtensionOrNumber(string numberOrExtension)
        {
            if (string.IsNullOrEmpty(numberOrExtension))
                return false;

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

        public bool HasExtensionOrNumber(Mivonixem mivonixem)
        {
            if (mivonixem == null)
                return false;

            // An empty Extension on the Mivonixem just gives false here, so its Number still gets
            // a turn below.
            if (HasExtensionOrNumber(mivonixem.Extension)) return true;
            if (HasExtensionOrNumber(mivonixem.Number)) return true;

            return false;
        }
    }
}
