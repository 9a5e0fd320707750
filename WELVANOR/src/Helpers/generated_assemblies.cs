/*
 * Supplies per-build branding. A switch on a static branch identifier picks one of nine factory
 * methods, and each one builds a new PartnerProfile with an app name, a package id, an App Center
 * secret string and a set of Xamarin.Forms colours. PartnersProfiles runs this selection once, in
 * its constructor, and keeps the result in Current; the static methods can also be called
 * directly. The only shared state is PartnerProfileBranchIdentifier.BranchIdentifier, which
 * GetCurrentProfile reads on every call. A value with no matching case makes the selection throw
 * rather than fall back to any profile.
 */
using Xamarin.Forms;

namespace WELVANOR.Helpers {
    /// <summary>
    /// Holds the branch identifier that profile selection depends on; the class has no other
    /// members.
    /// </summary>
    public class PartnerProfileBranchIdentifier {
        /// <summary>
        /// Read by GetCurrentProfile on each call; as a static readonly field it can be assigned
        /// only by this class's own static initialisation, so nothing outside the class can change
        /// it at run time.
        /// </summary>
        public static readonly BranchIdentifier BranchIdentifier;
    }
    /// <summary>
    /// Plain data holder with public getters and setters and no validation, so any caller may
    /// overwrite a value after a factory has filled it in.
    /// </summary>
    public class PartnerProfile {
        public string AppName { get; set; }
        public string PackageName { get; set; }
        /// <summary>
        /// Semicolon-separated platform=value pairs, each ending in a semicolon, for example
        /// "android=...;ios=...;"; the profiles differ in which platforms appear and whether a
        /// value follows the equals sign.
        /// </summary>
        public string AppCenterAppSecret { get; set; }
        /// <summary>
        /// Every factory here fills this from RA.C.PrimaryColor instead of a hex literal, so all
        /// profiles share one primary colour.
        /// </summary>
        public Color PrimaryColor { get; set; }
        public Color IndicatorColor { get; set; }
        public Color LoginIndicatorColor { get; set; }
        /// <summary>
        /// The drawer header colour and the three drawer text colours below are set together in
        /// every profile, so the text stays readable against the header.
        /// </summary>
        public Color DrawerHeaderColor { get; set; }
        public Color DrawerEmployeeNameColor { get; set; }
        public Color DrawerEmployeeJobTitleColor { get; set; }
        public Color DrawerEmployeeStateColor { get; set; }
        public Color LogoutButtonBackgroundColor { get; set; }
        public Color LogoutButtonTextColor { get; set; }
        public Color LoginBackgroundColor { get; set; }
        public Color FailureLoginTextColor { get; set; }
        public Color LoginButtonBackgroundColor { get; set; }
        public Color LoginChangeLanguageColor { get; set; }
        public Color LoginPreferencesTextColor { get; set; }
    }
    /// <summary>
    /// Wraps the profile that was selected when the object was built; the choice is not refreshed
    /// later if the identifier changes.
    /// </summary>
    public class PartnersProfiles {
        public PartnersProfiles() {
            // Selection happens here, so constructing PartnersProfiles throws
            // MissingMemberException whenever the identifier matches no case.
            Current = GetCurrentProfile();
        }

        /// <summary>
        /// The setter is public, so a caller can swap in another profile after construction without
        /// going through the switch.
        /// </summary>
        public PartnerProfile Current { get; set; }

        /// <summary>
        /// Each case calls exactly one factory and returns its result, so every call hands back a
        /// new PartnerProfile and changes made to one result never reach another.
        /// </summary>
        public static PartnerProfile GetCurrentProfile() {
            switch (PartnerProfileBranchIdentifier.BranchIdentifier) {
                // The bare master value maps to the first factory; the other eight cases add a
                // suffix to master and map one to one onto the remaining methods.
                case BranchIdentifier.master:
                    return ReadProfile_zalmenix();
                case BranchIdentifier.master_dorvimex:
                    return ReadProfile_DORVIMEXNetworks();
                case BranchIdentifier.master_veldetia:
                    return ReadProfile_Veldetia();
                case BranchIdentifier.master_mivonix:
                    return ReadProfile_Mivonix();
                case BranchIdentifier.master_cylelor:
                    return ReadProfile_Cylelor();
                case BranchIdentifier.master_evreno:
                    return ReadProfile_Evreno();
                case BranchIdentifier.master_renlenia:
                    return ReadProfile_Renlenia();
                case BranchIdentifier.master_dalnotra:
                    return ReadProfile_dalnotra();
                case BranchIdentifier.master_calveren:
                    return ReadProfile_calveren();
                default:
                    // Any enum value outside the nine listed cases ends up here, so a new
                    // identifier needs its own case and factory, or selection fails at startup.
                    throw new System.MissingMemberException("Fatal error, There should be a partner profile specified.");
            }
        }

        /// <summary>
        /// Stands apart from the other eight on the login screen. The login background uses
        /// RA.C.PrimaryColor instead of white, FailureLoginTextColor reuses the LoginIndicatorColor
        /// hex instead of Color.Red, and both login text colours are white instead of gray and
        /// green. Its secret string is also the only one with a third entry, uwp.
        /// </summary>
        public static PartnerProfile ReadProfile_zalmenix() {
            // RA.C.PrimaryColor also fills DrawerHeaderColor, LogoutButtonBackgroundColor and
            // LoginBackgroundColor here, so changing that one source changes all four colours at
            // once.
            return new PartnerProfile {
                AppName = "Mobil Communicator",
                PackageName = "com.zalmenix.mobilcommunicator",
                AppCenterAppSecret = "android=YOUR_ANDROID_APP_SECRET;uwp=YOUR_UWP_APP_SECRET;ios=YOUR_IOS_APP_SECRET;",
                PrimaryColor = RA.C.PrimaryColor,
                IndicatorColor = Color.FromHex("#00644b"),
                LoginIndicatorColor = Color.FromHex("#F0DA2D"),
                DrawerHeaderColor = RA.C.PrimaryColor,
                DrawerEmployeeNameColor = Color.FromHex("#FFFFF9"),
                DrawerEmployeeJobTitleColor = Color.FromHex("#FFFFF9"),
                DrawerEmployeeStateColor = Color.FromHex("#E1E1E1"),
                LogoutButtonTextColor = Color.FromHex("#ffffff"),
                LogoutButtonBackgroundColor = RA.C.PrimaryColor,
                LoginBackgroundColor = RA.C.PrimaryColor,
                FailureLoginTextColor = Color.FromHex("#F0DA2D"),
                LoginButtonBackgroundColor = Color.FromHex("#6aa430"),
                LoginChangeLanguageColor = Color.White,
                LoginPreferencesTextColor = Color.White
            };
        }

        /// <summary>
        /// Profile for master_dorvimex. Its package id does not follow the reseller-named pattern
        /// the other profiles use. Keep it as is, because the package id identifies the installed
        /// app to the store and the device.
        /// </summary>
        public static PartnerProfile ReadProfile_DORVIMEXNetworks() {
            // Both indicators share one hex value, while the drawer header and the logout
            // background each get a separate hex. The login section uses the shared white, red,
            // #47525E, gray and green set that most profiles repeat.
            return new PartnerProfile {
                AppName = "DORVIMEX Networks",
                PackageName = "com.bmcdenmark.bmcnetworks",
                AppCenterAppSecret = "android=YOUR_ANDROID_APP_SECRET;ios=YOUR_IOS_APP_SECRET;",
                PrimaryColor = RA.C.PrimaryColor,
                IndicatorColor = Color.FromHex("#699EAF"),
                LoginIndicatorColor = Color.FromHex("#699EAF"),
                DrawerHeaderColor = Color.FromHex("#3C6573"),
                DrawerEmployeeNameColor = Color.FromHex("#FFFFF9"),
                DrawerEmployeeJobTitleColor = Color.FromHex("#FFFFF9"),
                DrawerEmployeeStateColor = Color.FromHex("#E1E1E1"),
                LogoutButtonTextColor = Color.FromHex("#ffffff"),
                LogoutButtonBackgroundColor = Color.FromHex("#20353C"),
                LoginBackgroundColor = Color.White,
                FailureLoginTextColor = Color.Red,
                LoginButtonBackgroundColor = Color.FromHex("#47525E"),
                LoginChangeLanguageColor = Color.Gray,
                LoginPreferencesTextColor = Color.Green
            };
        }

        /// <summary>
        /// Profile for master_veldetia. Here the drawer header and both indicators share one hex
        /// value, and the logout button has a separate accent colour.
        /// </summary>
        public static PartnerProfile ReadProfile_Veldetia() {
            // The secret string names android and ios but gives neither a value, unlike the
            // profiles that put a value after each equals sign.
            return new PartnerProfile {
                AppName = "VELDETIA 360° Mobil Communicator",
                PackageName = "com.veldetia360.mobilcommunicator",
                AppCenterAppSecret = "android=;ios=;",
                PrimaryColor = RA.C.PrimaryColor,
                IndicatorColor = Color.FromHex("#5D6CB1"),
                LoginIndicatorColor = Color.FromHex("#5D6CB1"),
                DrawerHeaderColor = Color.FromHex("#5D6CB1"),
                DrawerEmployeeNameColor = Color.FromHex("#FFFFF9"),
                DrawerEmployeeJobTitleColor = Color.FromHex("#FFFFF9"),
                DrawerEmployeeStateColor = Color.FromHex("#E1E1E1"),
                LogoutButtonTextColor = Color.FromHex("#ffffff"),
                LogoutButtonBackgroundColor = Color.FromHex("#74C155"),
                LoginBackgroundColor = Color.White,
                FailureLoginTextColor = Color.Red,
                LoginButtonBackgroundColor = Color.FromHex("#47525E"),
                LoginChangeLanguageColor = Color.Gray,
                LoginPreferencesTextColor = Color.Green
            };
        }

        /// <summary>
        /// Profile for master_mivonix. Its App Center string carries an android entry and an ios
        /// entry with no value after the equals sign.
        /// </summary>
        public static PartnerProfile ReadProfile_Mivonix() {
            // Both indicators share one hex value, while the drawer header and the logout
            // background each have their own. Drawer and login text use the common defaults.
            return new PartnerProfile {
                AppName = "phone-it Mobil Communicator",
                PackageName = "com.mivonix.mobilcommunicator",
                AppCenterAppSecret = "android=YOUR_ANDROID_APP_SECRET;ios=;",
                PrimaryColor = RA.C.PrimaryColor,
                IndicatorColor = Color.FromHex("#3A85C9"),
                LoginIndicatorColor = Color.FromHex("#3A85C9"),
                DrawerHeaderColor = Color.FromHex("#22527D"),
                DrawerEmployeeNameColor = Color.FromHex("#FFFFF9"),
                DrawerEmployeeJobTitleColor = Color.FromHex("#FFFFF9"),
                DrawerEmployeeStateColor = Color.FromHex("#E1E1E1"),
                LogoutButtonTextColor = Color.FromHex("#ffffff"),
                LogoutButtonBackgroundColor = Color.FromHex("#0D1F2F"),
                LoginBackgroundColor = Color.White,
                FailureLoginTextColor = Color.Red,
                LoginButtonBackgroundColor = Color.FromHex("#47525E"),
                LoginChangeLanguageColor = Color.Gray,
                LoginPreferencesTextColor = Color.Green
            };
        }

        /// <summary>
        /// Profile for master_cylelor. DrawerEmployeeStateColor is the same near-white as the name
        /// and job title, so the state line has no muted grey here.
        /// </summary>
        public static PartnerProfile ReadProfile_Cylelor() {
            // Both indicators share one hex value, and the header and the logout background use
            // two further, separate hex values. The state line uses #FFFFF9, which makes it match
            // the name and job title.
            return new PartnerProfile {
                AppName = "Cylelor Mobil Communicator",
                PackageName = "com.cylelor.mobilcommunicator",
                AppCenterAppSecret = "android=YOUR_ANDROID_APP_SECRET;ios=YOUR_IOS_APP_SECRET;",
                PrimaryColor = RA.C.PrimaryColor,
                IndicatorColor = Color.FromHex("#002F2B"),
                LoginIndicatorColor = Color.FromHex("#002F2B"),
                DrawerHeaderColor = Color.FromHex("#0F9789"),
                DrawerEmployeeNameColor = Color.FromHex("#FFFFF9"),
                DrawerEmployeeJobTitleColor = Color.FromHex("#FFFFF9"),
                DrawerEmployeeStateColor = Color.FromHex("#FFFFF9"),
                LogoutButtonTextColor = Color.FromHex("#ffffff"),
                LogoutButtonBackgroundColor = Color.FromHex("#06423C"),
                LoginBackgroundColor = Color.White,
                FailureLoginTextColor = Color.Red,
                LoginButtonBackgroundColor = Color.FromHex("#47525E"),
                LoginChangeLanguageColor = Color.Gray,
                LoginPreferencesTextColor = Color.Green
            };
        }

        /// <summary>
        /// Profile for master_evreno. The drawer header is a light colour, so the drawer text
        /// uses black and a near-black grey to keep contrast. This profile sets no
        /// LoginButtonBackgroundColor, so that property keeps default(Color).
        /// </summary>
        public static PartnerProfile ReadProfile_Evreno() {
            // LogoutButtonTextColor stays #ffffff even though the drawer text switches to black,
            // because that text sits on LogoutButtonBackgroundColor and not on the drawer header.
            return new PartnerProfile {
                AppName = "Evreno Mobil Communicator",
                PackageName = "com.evreno.mobilcommunicator",
                AppCenterAppSecret = "android=YOUR_ANDROID_APP_SECRET;ios=YOUR_IOS_APP_SECRET;",
                PrimaryColor = RA.C.PrimaryColor,
                IndicatorColor = Color.FromHex("#FFC820"),
                LoginIndicatorColor = Color.FromHex("#FFC820"),
                DrawerHeaderColor = Color.FromHex("#FDBE00"),
                DrawerEmployeeNameColor = Color.FromHex("#000000"),
                DrawerEmployeeJobTitleColor = Color.FromHex("#000000"),
                DrawerEmployeeStateColor = Color.FromHex("#121212"),
                LogoutButtonTextColor = Color.FromHex("#ffffff"),
                LogoutButtonBackgroundColor = Color.FromHex("#292725"),
                LoginBackgroundColor = Color.White,
                FailureLoginTextColor = Color.Red,
                LoginChangeLanguageColor = Color.Gray,
                LoginPreferencesTextColor = Color.Green
            };
        }

        /// <summary>
        /// Profile for master_renlenia. The header and indicators share one colour, and the logout
        /// button uses a darker shade of it.
        /// </summary>
        public static PartnerProfile ReadProfile_Renlenia() {
            // The state line matches the name and job title at #FFFFF9, as in the cylelor profile,
            // and not the #E1E1E1 grey that several other profiles use.
            return new PartnerProfile {
                AppName = "Renlenia Erhverv",
                PackageName = "com.renlenia.stofaerhverv",
                AppCenterAppSecret = "android=YOUR_ANDROID_APP_SECRET;ios=YOUR_IOS_APP_SECRET;",
                PrimaryColor = RA.C.PrimaryColor,
                IndicatorColor = Color.FromHex("#B3CE42"),
                LoginIndicatorColor = Color.FromHex("#B3CE42"),
                DrawerHeaderColor = Color.FromHex("#B3CE42"),
                DrawerEmployeeNameColor = Color.FromHex("#FFFFF9"),
                DrawerEmployeeJobTitleColor = Color.FromHex("#FFFFF9"),
                DrawerEmployeeStateColor = Color.FromHex("#FFFFF9"),
                LogoutButtonTextColor = Color.FromHex("#ffffff"),
                LogoutButtonBackgroundColor = Color.FromHex("#7E9526"),
                LoginBackgroundColor = Color.White,
                FailureLoginTextColor = Color.Red,
                LoginButtonBackgroundColor = Color.FromHex("#47525E"),
                LoginChangeLanguageColor = Color.Gray,
                LoginPreferencesTextColor = Color.Green
            };
        }

        /// <summary>
        /// Profile for master_dalnotra. A single hex value covers the indicators, drawer header and
        /// logout background.
        /// </summary>
        public static PartnerProfile ReadProfile_dalnotra() {
            // The drawer state line keeps the #E1E1E1 grey, and the login section follows the
            // common white, red, #47525E, gray and green set.
            return new PartnerProfile {
                AppName = "OneMobil Communicator",
                PackageName = "com.dalnotra.onemobilcommunicator",
                AppCenterAppSecret = "android=YOUR_ANDROID_APP_SECRET;ios=YOUR_IOS_APP_SECRET;",
                PrimaryColor = RA.C.PrimaryColor,
                IndicatorColor = Color.FromHex("#4470b4"),
                LoginIndicatorColor = Color.FromHex("#4470b4"),
                DrawerHeaderColor = Color.FromHex("#4470b4"),
                DrawerEmployeeNameColor = Color.FromHex("#FFFFF9"),
                DrawerEmployeeJobTitleColor = Color.FromHex("#FFFFF9"),
                DrawerEmployeeStateColor = Color.FromHex("#E1E1E1"),
                LogoutButtonTextColor = Color.FromHex("#ffffff"),
                LogoutButtonBackgroundColor = Color.FromHex("#4470b4"),
                LoginBackgroundColor = Color.White,
                FailureLoginTextColor = Color.Red,
                LoginButtonBackgroundColor = Color.FromHex("#47525E"),
                LoginChangeLanguageColor = Color.Gray,
                LoginPreferencesTextColor = Color.Green
            };
        }

        /// <summary>
        /// Profile for master_calveren. Its package id uses a different top-level domain prefix
        /// from the others and contains a hyphen. All drawer and logout text uses the same
        /// off-white, #fffffc.
        /// </summary>
        public static PartnerProfile ReadProfile_calveren() {
            // The package id starts with dk. instead of com., and it is the only one whose
            // segments contain a hyphen. Changing it would make a different installed app, since
            // the package id identifies the app to the store and the device.
            return new PartnerProfile {
                AppName = "MM Mobil Communicator",
                PackageName = "dk.m-mobility.mmmobilcommunicator",
                AppCenterAppSecret = "android=YOUR_ANDROID_APP_SECRET;ios=YOUR_IOS_APP_SECRET;",
                PrimaryColor = RA.C.PrimaryColor,
                IndicatorColor = Color.FromHex("#0064a3"),
                LoginIndicatorColor = Color.FromHex("#0064a3"),
                DrawerHeaderColor = Color.FromHex("#0064a3"),
                DrawerEmployeeNameColor = Color.FromHex("#fffffc"),
                DrawerEmployeeJobTitleColor = Color.FromHex("#fffffc"),
                DrawerEmployeeStateColor = Color.FromHex("#fffffc"),
                LogoutButtonTextColor = Color.FromHex("#fffffc"),
                LogoutButtonBackgroundColor = Color.FromHex("#0064a3"),
                LoginBackgroundColor = Color.White,
                FailureLoginTextColor = Color.Red,
                LoginButtonBackgroundColor = Color.FromHex("#47525E"),
                LoginChangeLanguageColor = Color.Gray,
                LoginPreferencesTextColor = Color.Green
            };
        }
    }
}
