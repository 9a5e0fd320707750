using System;
using System.Text;
using Xamarin.Forms;

namespace WELVANOR.Helpers
{
    public class TextHelper
    {
        /// <summary>
        /// Shared instance, created on first access.
        /// </summary>
        public static TextHelper I
        {
            get
            {
                if (instance == null)
                {
                    instance = new TextHelper();
                }
                return instance;
            }
        }
        private static TextHelper instance;
        public static readonly string Anonymous = "anonymous";

        public const string NO_ANSWER = "NO ANSWER";
        public const string ANSWER = "ANSWERED";
        public const string BUSY = "BUSY";
        public const string SPEED_DIAL = "Speed Dial";
        public const string ATTENTIVE = "-attentive";
        public const string RINGALL = "ringall";
        public const string LINEAR = "linear";
        public const string RRORDERED = "rrordered";
        public const string RRMEMORY = "rrmemory";

        /// <summary>
        /// English is a neutral culture with no region, while every other ID here names a language
        /// and a region.
        /// </summary>
        public const string English_EN = "en";
        /// <summary>
        /// Equals the language default in Settings, so this is the culture used until another one
        /// is stored.
        /// </summary>
        public const string Danish_da_DK = "da-DK";
        public const string Dutch_nl_NL = "nl-NL";
        public const string German_de_DE = "de-DE";
        public const string Spanish_es_ES = "es-ES";
        public const string French_fr_FR = "fr-FR";
        public const string Turkish_TR = "tr-TR";

        public const string PublishEvents = "PublishEvents";
        public const string SubscribeWithCompany = "SubscribeWithCompany";
        public const string Unsubscribe = "Unsubscribe";
        public const string NotifyDefaultExtensionChanged = "NotifyDefaultExtensionChanged";
        public const string NotifyEmployeeStateChange = "NotifyEmployeeStateChange";
        public const string Pong = "Pong";
        public const string Ping = "Ping";


        public static readonly string TRACK_Login = "Login";
        public static readonly string TRACK_FailureLogin = "Failure login";

        /// <summary>
        /// Picks the placeholder image that matches the applied theme. Any theme other than Dark
        /// gets the light image.
        /// </summary>
        public static string DefaultImageUri
        {
            get
            {
                // Light and the default case give the same file, so only Dark changes the result.
                switch (RA.TM.CurrentAppiedTheme)
                {
                    case Models.Theme.Light:
                        return "picture.png";
                    case Models.Theme.Dark:
                        return "picturedark.png";
                    default:
                        return "picture.png";
                }
            }
        }

        public const string LogFileName = "MobileCLogger.log";
        public const string LogFileTag = "MobilCLogger";

        /// <summary>
        /// Encodes as UTF-8 first, then Base64. For example, "ab" becomes "YWI=". A null argument
        /// throws.
        /// </summary>
        public static string Base64Encode(string plainText)
        {
            // Non-ASCII characters take more than one byte. For example, "é" becomes the bytes C3
            // A9 and then "w6k=".
            var plainTextBytes = Encoding.UTF8.GetBytes(plainText);
            // Output length is 4 × ceil(bytes / 3), padded with "=". The two bytes of "ab" give
            // four characters with one "=".
            return Convert.ToBase64String(plainTextBytes);
        }

        /// <summary>
        /// Each platform names a font in its own form: iOS by family name, Android by asset path,
        /// and other platforms as "path#family".
        /// </summary>
        public static string GetExtendedFontFamilyName(ExtendedControls.ExtendedFontFamily extendedFontFamily)
        {
            string extendedFontFamilyName = string.Empty;

            switch (extendedFontFamily)
            {
                case ExtendedControls.ExtendedFontFamily.FontAwesome5Solid:
                    // RuntimePlatform is compared as a string with the Device constants, so any
                    // platform that is neither iOS nor Android takes the default branch.
                    switch (Device.RuntimePlatform)
                    {
                        case Device.iOS:
                            extendedFontFamilyName = "Font Awesome 5 Free";
                            break;

                        case Device.Android:
                            extendedFontFamilyName = "Fonts/FontAwesome5Solid.ttf";
                            break;

                        default:
                            // The text after "#" names the family inside the font file, and it
                            // differs from the iOS family name. Each string must match the font as
                            // its platform reads it.
                            extendedFontFamilyName = "/Assets/Fonts/FontAwesome5Solid.ttf#Font Awesome 5 Free Solid";
                            break;
                    }
                    break;

                case ExtendedControls.ExtendedFontFamily.Fontello:
                    switch (Device.RuntimePlatform)
                    {
                        case Device.iOS:
                            extendedFontFamilyName = "fontello";
                            break;

                        case Device.Android:
                            extendedFontFamilyName = "Fonts/fontello.ttf";
                            break;

                        default:
                            // Here the file name and the family name are the same word, fontello.
                            extendedFontFamilyName = "/Assets/Fonts/fontello.ttf#fontello";
                            break;
                    }
                    break;

                case ExtendedControls.ExtendedFontFamily.SystemDefaultFont:
                    // Takes the family name a new Label starts with.
                    extendedFontFamilyName = new Label().FontFamily;
                    break;
            }

            // Any enum value not handled above returns an empty string.
            return extendedFontFamilyName;
        }

        /// <summary>
        /// Texts come from AppResources, so they follow the current UI culture. Values not listed
        /// return an empty string.
        /// </summary>
        public static string GetStateScheduleTypeAsString(Models.StateScheduleType stateScheduleType)
        {
            switch (stateScheduleType)
            {
                case Models.StateScheduleType.EmployeeState: return Resx.AppResources.EmployeeState;

                case Models.StateScheduleType.DND: return Resx.AppResources.DND;

                case Models.StateScheduleType.Pause: return Resx.AppResources.Pause;

                case Models.StateScheduleType.CallForward: return Resx.AppResources.CallForward;

                case Models.StateScheduleType.DualCall: return Resx.AppResources.Dualcall;

                case Models.StateScheduleType.RemoveDND: return Resx.AppResources.RemoveDND;

                case Models.StateScheduleType.RemovePause: return Resx.AppResources.RemovePause;

                case Models.StateScheduleType.Unknown: return Resx.AppResources.Unknown;

                // Returns "", not the Unknown text, so a caller can tell an unmapped value from
                // StateScheduleType.Unknown.
                default: return "";
            }
        }
    }
}
