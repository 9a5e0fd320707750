/*
 * Holds numeric display settings and template ids, and converts phone numbers between local and
 * international forms using Settings.CountryCallingCode. FormatNumber and FormatNumberBy00 add a
 * prefix, and UnformatNumber strips it again. MaskOutgoingCall and IsMobile both treat 8 or more
 * characters as a mobile number.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace WELVANOR.Helpers
{
    public class NumberHelper
    {
        public static int PhoneActivityEntryMaximumSummaries { get; set; } = 8;
        public static int CallHistoryItemLength { get; set; } = 36;
        public static readonly int ContactRowDefaultTemplate = 1;
        public static readonly int ContactRowImageTemplate = 2;
        public static readonly int ContactRowMetaTemplate = 3;
        public static readonly int ContactRowDetailedTemplate = 4;
        public static readonly int QueueRowDefaultTemplate = 1;
        public static readonly int QueueRowMetaTemplate = 2;
        public static readonly int QueueRowDetailedTemplate = 3;
        public static readonly int CallHistoryRowsCountDefault = 70;
        public static readonly int TodayCalendarDefaultHours = 5;

        /// <summary>
        /// Parses with long.TryParse under the current culture, so leading or trailing spaces and a
        /// sign are accepted. For example, " -12 " counts as numeric, while "12 34", "+47 123" and
        /// values beyond long's range do not.
        /// </summary>
        public static bool IsNumeric(string text)
        {
            long number1 = 0;
            return (long.TryParse(text, out number1));
        }

        /// <summary>
        /// Numbers already starting with "00" or "+" are returned unchanged. With calling code 47,
        /// "12345678" becomes "+47 12345678", and null or "" becomes "".
        /// </summary>
        public static string FormatNumber(string mobileNumber)
        {
            if (string.IsNullOrEmpty(mobileNumber))
                return "";

            if (mobileNumber.StartsWith("00") || mobileNumber.StartsWith("+"))
                return mobileNumber;

            return "+" + Settings.CountryCallingCode + " " + mobileNumber;
        }

        public static string FormatNumberBy00(string mobileNumber)
        {
            if (string.IsNullOrEmpty(mobileNumber))
                return "";

            if (mobileNumber.StartsWith("00"))
                return mobileNumber;

            // Replace acts on every plus sign in the string; with a single leading one,
            // "+4712345678" gives "004712345678".
            if (mobileNumber.StartsWith("+"))
                return mobileNumber.Replace("+", "00");

            return "00" + Settings.CountryCallingCode + " " + mobileNumber;
        }

        public static string UnformatNumber(string mobileNumber)
        {
            string unformatted = mobileNumber;
            // Null or empty input gives "", and a number that starts with neither prefix comes
            // back unchanged.
            if (string.IsNullOrEmpty(mobileNumber))
                return "";

            // Removes the prefix together with the calling code, whatever its length. With 47,
            // "0047 12345678" becomes " 12345678", keeping the space.
            if (mobileNumber.StartsWith("00" + Settings.CountryCallingCode))
            {
                unformatted = mobileNumber.Remove(0, ("00" + Settings.CountryCallingCode).Length);
            }
            else if (mobileNumber.StartsWith("+" + Settings.CountryCallingCode))
            {
                unformatted = mobileNumber.Remove(0, ("+" + Settings.CountryCallingCode).Length);
            }

            return unformatted;
        }

        /// <summary>
        /// With 8 or more characters the last two are replaced, so "12345678" becomes "123456XX".
        /// Shorter input is returned with a space and name after it, which leaves a trailing space
        /// when name is empty. Null input throws on Length.
        /// </summary>
        public static string MaskOutgoingCall(string mobileOrExtension, string name = "")
        {
            if (mobileOrExtension.Length >= 8)
                return mobileOrExtension.Remove((mobileOrExtension.Length - 2), 2) + "XX";
            else
                return mobileOrExtension + " " + name;
        }

        /// <summary>
        /// Uses the same 8-character threshold as MaskOutgoingCall, so any value masked there
        /// counts as mobile here.
        /// </summary>
        public static bool IsMobile(string mobileOrExtension)
        {
            if (mobileOrExtension.Length >= 8)
                return true;
            else
                return false;
        }
    }
}
