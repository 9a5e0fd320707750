/*
 * Keeps the app's settings and session values in the platform preference store through
 * Xamarin.Essentials Preferences. Each setting pairs a stored key string with a fallback value.
 * Every getter reads the store on each access and returns the fallback while nothing is stored
 * under that key. Every setter writes straight through, so there is no cached copy to keep in
 * step. Values live in the store, not in the class, so they outlast the process. The theme enum
 * has no matching store overload, so it is converted to and from int.
 */
using WELVANOR.Models;
using Xamarin.Essentials;

namespace WELVANOR.Helpers
{
    /// <summary>
    /// Static, so every caller shares one store-backed set of values. The class holds no state of
    /// its own beyond the key and fallback table.
    /// </summary>
    public static class Settings
    {
        /// <summary>
        /// The culture name LanguageCultureID returns until a language is stored.
        /// </summary>
        static readonly string languagePrefDefault = "da-DK";
        /// <summary>
        /// The key strings are the persisted identity of each setting. If a key's text changes, the
        /// value stored under the old text is left behind, and the getter returns its fallback as
        /// if nothing had been set. Keep each key exactly as spelled, even where the text differs
        /// from the constant's name.
        /// </summary>
        const string languageKey = "languagepref_key";

        /// <summary>
        /// True, so before anything is stored the employee image already counts as saved to the
        /// backend.
        /// </summary>
        static readonly bool isemployeeimageSavedToBackendDefault = true;
        const string isemployeeimageSavedToBackendKey = "isempimagesaved_key";

        /// <summary>
        /// Empty rather than null, so EmployeeImageLocalFilePath always yields a non-null string
        /// until a path is stored.
        /// </summary>
        static readonly string employeeimageFilePathDefault = string.Empty;
        const string employeeimageFilePathKey = "empimagefilepath_key";

        static readonly string defaultmobilenumberDefault = string.Empty;
        /// <summary>
        /// The stored text here differs from the constant's name. SelectedMobileNumber reads and
        /// writes under this text and falls back to defaultmobilenumberDefault.
        /// </summary>
        const string selectedmobilenumberKey = "defaultmobilenumber_key";

        /// <summary>
        /// A .NET custom format pattern with 24-hour hours, so 2:05 pm renders as "14:05".
        /// </summary>
        static readonly string timeformatDefault = "HH:mm";
        const string timeformatKey = "timeformat_key";

        /// <summary>
        /// The same pattern with seconds added, so 2:05 pm renders as "14:05:00".
        /// </summary>
        static readonly string timeformat2Default = "HH:mm:ss";
        const string timeformat2Key = "timeformat2_key";

        /// <summary>
        /// In .NET custom formats '/' is the culture's date separator, not a literal slash, so the
        /// rendered date can use dots or dashes under some cultures.
        /// </summary>
        static readonly string dateformatDefault = "dd/MM/yyyy";
        const string dateformatKey = "dateformat_key";

        /// <summary>
        /// Digits only, with no leading plus sign or zeros.
        /// </summary>
        static readonly string countrycallingcodeDefault = "45";
        const string countrycallingcodeKey = "countrycallingcode_key";

        /// <summary>
        /// Read from Services.Endpoint.DefaultHost once, when the class is first initialised.
        /// Changing that value affects only users who have never stored a host of their own.
        /// </summary>
        static readonly string defaulthostconnectionDefault = Services.Endpoint.DefaultHost;
        const string defaulthostconnectionKey = "defaulthostconnection_key";

        static readonly bool issecureconnectionDefault = true;
        const string issecureconnectionKey = "issecureconnection_key";

        /// <summary>
        /// The three manual-URL flags and the three URL strings below are separate keys. Turning a
        /// flag on supplies no URL, so with a flag true and nothing stored, the matching URL getter
        /// still returns null.
        /// </summary>
        static readonly bool isrestapimanuallurlDefault = false;
        const string isrestapimanualurlKey = "isrestapimanualurl_key";

        static readonly bool isasterisksmanualurlDefault = false;
        const string isasterisksmanualurlKey = "isasterisksmanualurl_key";

        static readonly bool iscommunicatormanualurlDefault = false;
        const string iscommunicatormanualurlKey = "iscommunicatormanualurl_key";

        /// <summary>
        /// Null, not empty, so an unset manual URL reads back as null and must be checked before it
        /// is used to build an address.
        /// </summary>
        static readonly string restapimanuallurlDefault = null;
        const string restapimanualurlKey = "restapimanualurl_key";

        static readonly string asterisksmanualurlDefault = null;
        const string asterisksmanualurlKey = "asterisksmanualurl_key";

        static readonly string communicatormanualurlDefault = null;
        const string communicatormanualurlKey = "communicatormanualurl_key";

        static readonly bool issearchoptionvisibleDefault = false;
        const string issearchoptionvisibleKey = "issearchoptionvisible_key";

        static readonly bool autohidesidedrawerDefault = false;
        const string autohidesidedrawerKey = "autohidesidedrawer_key";

        static readonly bool showwaitinginqueueDefault = true;
        const string showwaitinginqueueKey = "showwaitinginqueue_key";

        static readonly bool showtoastmessageDefault = true;
        const string showtoastmessageKey = "showtoastmessage_key";

        /// <summary>
        /// Zero until a period is stored.
        /// </summary>
        static readonly int toastmessageappearperiodDefault = 0;
        const string toastmessageappearperiodKey = "toastmessageappearperiod_key";

        static readonly bool isphonesactivityenabledDefault = true;
        /// <summary>
        /// This key's text, like the two below, is kept exactly as already stored. Correcting its
        /// spelling would hide the values users have saved.
        /// </summary>
        const string isphonesactivityenabledKey = "isphonesactivityeanable_key";

        static readonly bool isphoneactivityentrydetailvisibleDefault = false;
        const string isphoneactivityentrydetailvisibleKey = "isphoneactivityetnrydetailvisible_key";

        static readonly bool isphoneactivityentryotherphonevisibleDefault = false;
        const string isphoneactivityentryotherphonevisibleKey = "isphoneactivityetnryotherphonevisible_key";

        static readonly bool enableextensionfortransfercallDefault = false;
        const string enableextensionfortransfercallKey = "enableextensionfortransfercall_key";

        static readonly string usernameDefault = string.Empty;
        const string usernameKey = "username_key";

        static readonly string passwordDefault = string.Empty;
        const string passwordKey = "password_key";

        /// <summary>
        /// A flag under its own key, not tied to Username or Password, so each of the three must be
        /// set or cleared separately.
        /// </summary>
        static readonly bool isUserLoggedInDefault = false;
        const string isUserLoggedInKey = "isuserloggedin_key";

        /// <summary>
        /// -1 is what the store returns for a missing key, so callers can tell "never stored" apart
        /// from a real id.
        /// </summary>
        static readonly int employeeidDefault = -1;
        const string employeeidKey = "employeeid_key";

        /// <summary>
        /// -1 until a company id is stored, on the same basis as employeeidDefault.
        /// </summary>
        static readonly int companyidDefault = -1;
        const string companyidKey = "companyid_key";

        static readonly string companynameDefault = string.Empty;
        const string companynameKey = "companyname_key";

        static readonly string companymainnumberDefault = string.Empty;
        const string companymainnumberKey = "companymainnumber_key";

        static readonly string loggedinuserDefault = string.Empty;
        const string loggedinuserKey = "loggedinuser_key";

        /// <summary>
        /// Each logging area has its own switch. IsLogEnabled is just one more key, and nothing
        /// here makes the per-area switches depend on it.
        /// </summary>
        static readonly bool islogenabledDefault = false;
        const string islogenabledKey = "islogenabled_key";

        static readonly bool isrestapilogenabledDefault = false;
        const string isrestapilogenabledKey = "isrestapilogenabled_key";

        static readonly bool isasterisksconnlogenabledDefault = false;
        const string isasterisksconnlogenabledKey = "isasterisksconnlogenabled_key";

        static readonly bool isasteriskseventlogenabledDefault = false;
        const string isasteriskseventlogenabledKey = "isasteriskseventlogenabled_key";

        static readonly bool iscommunicatorconnlogenabledDefault = false;
        const string iscommunicatorconnlogenabledKey = "iscommunicatorconnlogenabled_key";

        static readonly bool iscommunicatoreventlogenabledDefault = false;
        const string iscommunicatoreventlogenabledKey = "iscommunicatoreventlogenabled_key";

        static readonly bool isphonesactivitylogenabledDefault = false;
        const string isphonesactivitylogenabledKey = "isphonesactivitylogenabled_key";

        static readonly bool istransfercalllogenabledDefault = false;
        const string istransfercalllogenabledKey = "istransfercalllogenabled_key";

        /// <summary>
        /// The only logging switch here that defaults to on.
        /// </summary>
        static readonly bool isappcenterlogenabledDefault = true;
        const string isappcenterlogenabledKey = "isappcenterlogenabled_key";

        /// <summary>
        /// The hidden and favourite id lists are each kept as one string. An empty string means
        /// nothing is hidden or marked yet. The way ids are joined is decided by the code that
        /// writes these values.
        /// </summary>
        static readonly string invisiblegroupsliststringDefault = string.Empty;
        const string invisiblegroupsliststringKey = "invisiblegroupsliststring_key";

        static readonly string invisiblecontactsliststringDefault = string.Empty;
        const string invisiblecontactsliststringKey = "invisiblecontactsliststring_key";

        static readonly string invisiblequeuesliststringDefault = string.Empty;
        const string invisiblequeuesliststringKey = "invisiblequeuesliststring_key";

        static readonly bool isfavoritecontactsvisibleDefault = true;
        const string isfavoritecontactsvisibleKey = "isfavoritecontactsvisible_key";

        static readonly string favoritecontactsliststringDefault = string.Empty;
        const string favoritecontactsliststringKey = "favoritecontactsliststring_key";

        /// <summary>
        /// The contact search template falls back to the same constant as the default template.
        /// Until a search template is chosen, search rows and normal rows use the same layout.
        /// </summary>
        static readonly int contactrowdefaulttemplateDefault = NumberHelper.ContactRowDefaultTemplate;
        const string contactrowdefaulttemplateKey = "contactrowdefaulttemplate_key";

        static readonly int contactrowsearchtemplateDefault = NumberHelper.ContactRowDefaultTemplate;
        const string contactrowsearchtemplateKey = "contactrowsearchtemplate_key";

        /// <summary>
        /// As with contacts, both queue row templates share one fallback constant.
        /// </summary>
        static readonly int queuerowdefaulttemplateDefault = NumberHelper.QueueRowDefaultTemplate;
        const string queuerowdefaulttemplateKey = "queuerowdefaulttemplate_key";

        static readonly int queuerowsearchtemplateDefault = NumberHelper.QueueRowDefaultTemplate;
        const string queuerowsearchtemplateKey = "queuerowsearchtemplate_key";

        /// <summary>
        /// All three call-history row counts fall back to one constant. Changing it moves all three
        /// for users who have stored none.
        /// </summary>
        static readonly int minecallhistoryrowscountDefault = NumberHelper.CallHistoryRowsCountDefault;
        const string minecallhistoryrowscountKey = "minecallhistoryrowscount_key";

        static readonly int otherextensioncallhistoryrowscountDefault = NumberHelper.CallHistoryRowsCountDefault;
        /// <summary>
        /// The constant's name and its key text are spelled differently. The text is what the store
        /// holds.
        /// </summary>
        const string ohtersextensioncallhistoryrowscountKey = "othersextensioncallhistoryrowscount_key";

        static readonly int queuecallhistoryrowscountDefault = NumberHelper.CallHistoryRowsCountDefault;
        const string queuecallhistoryrowscountKey = "queuecallhistoryrowscount_key";

        static readonly int todaycalendardefaulthoursDefault = NumberHelper.TodayCalendarDefaultHours;
        /// <summary>
        /// The key text orders its words differently from the constant name. Only the text matters
        /// to the store.
        /// </summary>
        const string todaycalendardefaulthoursKey = "todaycalendarhoursdefault_key";

        /// <summary>
        /// The DateTime fallbacks are static readonly, so DateTime.Today is captured once at class
        /// initialisation. If that happens at 23:50 and the app runs past midnight,
        /// CalendarPresentDate still falls back to the earlier day until a value is stored.
        /// </summary>
        static readonly System.DateTime calendarpresentdateDefault = System.DateTime.Today;
        const string calendarpresentdateKey = "calendarpresenttdate_key";

        /// <summary>
        /// Seven days after the captured Today. With nothing stored, the calendar range spans one
        /// week from CalendarPresentDate's fallback.
        /// </summary>
        static readonly System.DateTime calendarcomingdateDefault = System.DateTime.Today.AddDays(7);
        const string calendarcomingdateKey = "calendarcomingdate_key";
        
        /// <summary>
        /// Seven days before the captured Today. With nothing stored, the queue history window is
        /// the past week ending at QueueCallHistoryPresentDate's fallback.
        /// </summary>
        static readonly System.DateTime queuecallhistorypastdateDefault = System.DateTime.Today.AddDays(-7);
        const string queuecallhistorypastdateKey = "queuecallhistorypastdate_key";

        static readonly System.DateTime queuecallhistorypresentdateDefault = System.DateTime.Today;
        const string queuecallhistorypresentdateKey = "queuecallhistorypresentdate_key";

        const string settingsKey = "settings_key";
        static readonly string settingsDefault = string.Empty;
        #region Setting Constants
        /// <summary>
        /// The setter stores any text it is given. The getter returns it unchanged, or
        /// languagePrefDefault when unset.
        /// </summary>
        public static string LanguageCultureID
        {            
            get { return Preferences.Get(languageKey, languagePrefDefault); }
            set { Preferences.Set(languageKey, value); }
        }

        public static bool IsEmployeeImageSavedToBackend
        {
            get { return Preferences.Get(isemployeeimageSavedToBackendKey, isemployeeimageSavedToBackendDefault); }
            set { Preferences.Set(isemployeeimageSavedToBackendKey, value); }
        }

        public static string EmployeeImageLocalFilePath
        {
            get { return Preferences.Get(employeeimageFilePathKey, employeeimageFilePathDefault); }
            set { Preferences.Set(employeeimageFilePathKey, value); }
        }

        public static string TimeFormat
        {
            get { return Preferences.Get(timeformatKey, timeformatDefault); }
            set { Preferences.Set(timeformatKey, value); }
        }

        public static string TimeFormatWithSeconds
        {
            get { return Preferences.Get(timeformat2Key, timeformat2Default); }
            set { Preferences.Set(timeformat2Key, value); }
        }

        public static string DateFormat
        {
            get { return Preferences.Get(dateformatKey, dateformatDefault); }
            set { Preferences.Set(dateformatKey, value); }
        }

        public static string SelectedMobileNumber
        {
            get { return Preferences.Get(selectedmobilenumberKey, defaultmobilenumberDefault); }
            set { Preferences.Set(selectedmobilenumberKey, value); }
        }

        public static string CountryCallingCode
        {
            get { return Preferences.Get(countrycallingcodeKey, countrycallingcodeDefault); }
            set { Preferences.Set(countrycallingcodeKey, value); }
        }

        /// <summary>
        /// The key and fallback are inline literals rather than table entries, so the text
        /// "BypassSSL" is the stored identity and must stay as written. Unset reads as false.
        /// </summary>
        public static bool BypassSSL
        {
            get { return Preferences.Get("BypassSSL", false); }
            set { Preferences.Set("BypassSSL", value); }
        }

        public static string DefaultHostConnection
        {
            get { return Preferences.Get(defaulthostconnectionKey, defaulthostconnectionDefault); }
            set { Preferences.Set(defaulthostconnectionKey, value); }
        }

        /// <summary>
        /// Base URL of the voicemail service; the telephone system's own unless set.
        /// </summary>
        public static string VoicemailApiBase
        {
            // The key and fallback are inline literals. The fallback applies only while nothing is
            // stored under the key, and any stored value replaces it completely.
            get { return Preferences.Get("voicemailapibase_key", "https://api.telephony.example/api/Voicemail/v1/"); }
            set { Preferences.Set("voicemailapibase_key", value); }
        }

        /// <summary>
        /// Reads true until a value is stored.
        /// </summary>
        public static bool IsSecureConnection
        {
            get { return Preferences.Get(issecureconnectionKey, issecureconnectionDefault); }
            set { Preferences.Set(issecureconnectionKey, value); }
        }

        /// <summary>
        /// Decides nothing alone. It only records the flag, and RestapiManualUrl holds the address
        /// separately.
        /// </summary>
        public static bool IsRestapiManualUrl
        {
            get { return Preferences.Get(isrestapimanualurlKey, isrestapimanuallurlDefault); }
            set { Preferences.Set(isrestapimanualurlKey, value); }
        }

        public static bool IsAsterisksManualUrl
        {
            get { return Preferences.Get(isasterisksmanualurlKey, isasterisksmanualurlDefault); }
            set { Preferences.Set(isasterisksmanualurlKey, value); }
        }

        public static bool IsCommunicatorManualUrl
        {
            get { return Preferences.Get(iscommunicatormanualurlKey, iscommunicatormanualurlDefault); }
            set { Preferences.Set(iscommunicatormanualurlKey, value); }
        }

        /// <summary>
        /// Null until a URL is stored, because the fallback is null.
        /// </summary>
        public static string RestapiManualUrl
        {
            get { return Preferences.Get(restapimanualurlKey, restapimanuallurlDefault); }
            set { Preferences.Set(restapimanualurlKey, value); }
        }

        /// <summary>
        /// Null until stored, like RestapiManualUrl.
        /// </summary>
        public static string AsterisksManualUrl
        {
            get { return Preferences.Get(asterisksmanualurlKey, asterisksmanualurlDefault); }
            set { Preferences.Set(asterisksmanualurlKey, value); }
        }

        /// <summary>
        /// Null until stored, like the other two manual URLs.
        /// </summary>
        public static string CommunicatorManualUrl
        {
            get { return Preferences.Get(communicatormanualurlKey, communicatormanualurlDefault); }
            set { Preferences.Set(communicatormanualurlKey, value); }
        }

        public static bool IsSearchOptionVisible
        {
            get { return Preferences.Get(issearchoptionvisibleKey, issearchoptionvisibleDefault); }
            set { Preferences.Set(issearchoptionvisibleKey, value); }
        }

        public static bool AutoHideSideDrawer
        {
            get { return Preferences.Get(autohidesidedrawerKey, autohidesidedrawerDefault); }
            set { Preferences.Set(autohidesidedrawerKey, value); }
        }

        public static bool ShowWaitingInQueue
        {
            get { return Preferences.Get(showwaitinginqueueKey, showwaitinginqueueDefault); }
            set { Preferences.Set(showwaitinginqueueKey, value); }
        }

        public static bool ShowToastMessage
        {
            get { return Preferences.Get(showtoastmessageKey, showtoastmessageDefault); }
            set { Preferences.Set(showtoastmessageKey, value); }
        }

        /// <summary>
        /// Zero until a period is stored. The store keeps whatever int is set, including negative
        /// values.
        /// </summary>
        public static int ToastMessageAppearPeriod
        {
            get { return Preferences.Get(toastmessageappearperiodKey, toastmessageappearperiodDefault); }
            set { Preferences.Set(toastmessageappearperiodKey, value); }
        }

        /// <summary>
        /// Reads true until a value is stored.
        /// </summary>
        public static bool IsPhonesActivityEnabled
        {
            get { return Preferences.Get(isphonesactivityenabledKey, isphonesactivityenabledDefault); }
            set { Preferences.Set(isphonesactivityenabledKey, value); }
        }

        public static bool IsPhoneActivityEntryDetailVisible
        {
            get { return Preferences.Get(isphoneactivityentrydetailvisibleKey, isphoneactivityentrydetailvisibleDefault); }
            set { Preferences.Set(isphoneactivityentrydetailvisibleKey, value); }
        }

        public static bool IsPhoneActivityEntryOtherPhoneVisible
        {
            get { return Preferences.Get(isphoneactivityentryotherphonevisibleKey, isphoneactivityentryotherphonevisibleDefault); }
            set { Preferences.Set(isphoneactivityentryotherphonevisibleKey, value); }
        }

        /// <summary>
        /// Reads false until a value is stored.
        /// </summary>
        public static bool EnableExtensionForTransfercall
        {
            get { return Preferences.Get(enableextensionfortransfercallKey, enableextensionfortransfercallDefault); }
            set { Preferences.Set(enableextensionfortransfercallKey, value); }
        }

        /// <summary>
        /// Empty until a name is stored, and never null from the fallback.
        /// </summary>
        public static string Username
        {
            get { return Preferences.Get(usernameKey, usernameDefault); }
            set { Preferences.Set(usernameKey, value); }
        }

        /// <summary>
        /// Kept in the same preference store as every other setting, under passwordKey. Reads as
        /// empty until stored.
        /// </summary>
        public static string Password
        {
            get { return Preferences.Get(passwordKey, passwordDefault); }
            set { Preferences.Set(passwordKey, value); }
        }

        /// <summary>
        /// Changing this does not touch Username, Password or the ids. Those keep their stored
        /// values.
        /// </summary>
        public static bool IsUserLoggedIn
        {
            get { return Preferences.Get(isUserLoggedInKey, isUserLoggedInDefault); }
            set { Preferences.Set(isUserLoggedInKey, value); }
        }

        /// <summary>
        /// -1 until an id is stored.
        /// </summary>
        public static int EmployeeID
        {
            get { return Preferences.Get(employeeidKey, employeeidDefault); }
            set { Preferences.Set(employeeidKey, value); }
        }

        /// <summary>
        /// -1 until an id is stored.
        /// </summary>
        public static int CompanyID
        {
            get { return Preferences.Get(companyidKey, companyidDefault); }
            set { Preferences.Set(companyidKey, value); }
        }

        public static string CompanyName
        {
            get { return Preferences.Get(companynameKey, companynameDefault); }
            set { Preferences.Set(companynameKey, value); }
        }

        public static string CompanyMainNumber
        {
            get { return Preferences.Get(companymainnumberKey, companymainnumberDefault); }
            set { Preferences.Set(companymainnumberKey, value); }
        }

        public static string LoggedInUser
        {
            get { return Preferences.Get(loggedinuserKey, loggedinuserDefault); }
            set { Preferences.Set(loggedinuserKey, value); }
        }

        /// <summary>
        /// Reads false until a value is stored.
        /// </summary>
        public static bool IsLogEnabled
        {
            get { return Preferences.Get(islogenabledKey, islogenabledDefault); }
            set { Preferences.Set(islogenabledKey, value); }
        }

        public static bool IsRESTApiLogEnabled
        {
            get { return Preferences.Get(isrestapilogenabledKey, isrestapilogenabledDefault); }
            set { Preferences.Set(isrestapilogenabledKey, value); }
        }

        public static bool IsAsterisksConnectionLogEnabled
        {
            get { return Preferences.Get(isasterisksconnlogenabledKey, isasterisksconnlogenabledDefault); }
            set { Preferences.Set(isasterisksconnlogenabledKey, value); }
        }

        public static bool IsAsterisksEventLogEnabled
        {
            get { return Preferences.Get(isasteriskseventlogenabledKey, isasteriskseventlogenabledDefault); }
            set { Preferences.Set(isasteriskseventlogenabledKey, value); }
        }

        public static bool IsCommunicatorConnectionLogEnabled
        {
            get { return Preferences.Get(iscommunicatorconnlogenabledKey, iscommunicatorconnlogenabledDefault); }
            set { Preferences.Set(iscommunicatorconnlogenabledKey, value); }
        }

        public static bool IsCommunicatorEventLogEnabled
        {
            get { return Preferences.Get(iscommunicatoreventlogenabledKey, iscommunicatoreventlogenabledDefault); }
            set { Preferences.Set(iscommunicatoreventlogenabledKey, value); }
        }

        public static bool IsPhonesActivityLogEnabled
        {
            get { return Preferences.Get(isphonesactivitylogenabledKey, isphonesactivitylogenabledDefault); }
            set { Preferences.Set(isphonesactivitylogenabledKey, value); }
        }

        public static bool IsTransfercallLogEnabled
        {
            get { return Preferences.Get(istransfercalllogenabledKey, istransfercalllogenabledDefault); }
            set { Preferences.Set(istransfercalllogenabledKey, value); }
        }

        /// <summary>
        /// Reads true until a value is stored, unlike the other logging switches.
        /// </summary>
        public static bool IsAppCenterLogEnabled
        {
            get { return Preferences.Get(isappcenterlogenabledKey, isappcenterlogenabledDefault); }
            set { Preferences.Set(isappcenterlogenabledKey, value); }
        }

        /// <summary>
        /// Empty until a list is stored. The getter returns the raw string, and splitting it into
        /// ids is left to the caller.
        /// </summary>
        public static string InvisibleGroupsIdString
        {
            get { return Preferences.Get(invisiblegroupsliststringKey, invisiblegroupsliststringDefault); }
            set { Preferences.Set(invisiblegroupsliststringKey, value); }
        }

        public static string InvisibleContactsIdString
        {
            get { return Preferences.Get(invisiblecontactsliststringKey, invisiblecontactsliststringDefault); }
            set { Preferences.Set(invisiblecontactsliststringKey, value); }
        }

        public static string InvisibleQueuesIdString
        {
            get { return Preferences.Get(invisiblequeuesliststringKey, invisiblequeuesliststringDefault); }
            set { Preferences.Set(invisiblequeuesliststringKey, value); }
        }

        /// <summary>
        /// True by default, while FavoriteContactsIdString starts empty. Favourites are on from the
        /// start, but nothing is marked.
        /// </summary>
        public static bool IsFavoriteContactsEnabled
        {
            get { return Preferences.Get(isfavoritecontactsvisibleKey, isfavoritecontactsvisibleDefault); }
            set { Preferences.Set(isfavoritecontactsvisibleKey, value); }
        }

        public static string FavoriteContactsIdString
        {
            get { return Preferences.Get(favoritecontactsliststringKey, favoritecontactsliststringDefault); }
            set { Preferences.Set(favoritecontactsliststringKey, value); }
        }

        /// <summary>
        /// An int chosen from NumberHelper's template constants. The store accepts any int, so
        /// nothing here limits it to a known template.
        /// </summary>
        public static int ContactRowDefaultTemplate
        {
            get { return Preferences.Get(contactrowdefaulttemplateKey, contactrowdefaulttemplateDefault); }
            set { Preferences.Set(contactrowdefaulttemplateKey, value); }
        }

        /// <summary>
        /// Falls back to the default-template constant, not a separate search constant.
        /// </summary>
        public static int ContactRowSearchTemplate
        {
            get { return Preferences.Get(contactrowsearchtemplateKey, contactrowsearchtemplateDefault); }
            set { Preferences.Set(contactrowsearchtemplateKey, value); }
        }

        /// <summary>
        /// Falls back to NumberHelper.QueueRowDefaultTemplate until stored.
        /// </summary>
        public static int QueueRowDefaultTemplate
        {
            get { return Preferences.Get(queuerowdefaulttemplateKey, queuerowdefaulttemplateDefault); }
            set { Preferences.Set(queuerowdefaulttemplateKey, value); }
        }

        /// <summary>
        /// Falls back to the same constant as QueueRowDefaultTemplate.
        /// </summary>
        public static int QueueRowSearchTemplate
        {
            get { return Preferences.Get(queuerowsearchtemplateKey, queuerowsearchtemplateDefault); }
            set { Preferences.Set(queuerowsearchtemplateKey, value); }
        }

        /// <summary>
        /// Falls back to NumberHelper.CallHistoryRowsCountDefault until a count is stored.
        /// </summary>
        public static int MineCallHistoryRowsCount
        {
            get { return Preferences.Get(minecallhistoryrowscountKey, minecallhistoryrowscountDefault); }
            set { Preferences.Set(minecallhistoryrowscountKey, value); }
        }

        /// <summary>
        /// Reads and writes under the key whose constant name and text differ. The text is what is
        /// stored.
        /// </summary>
        public static int OthersExtensionCallHistoryRowsCount
        {
            get { return Preferences.Get(ohtersextensioncallhistoryrowscountKey, otherextensioncallhistoryrowscountDefault); }
            set { Preferences.Set(ohtersextensioncallhistoryrowscountKey, value); }
        }

        public static int QueueCallHistoryRowsCount
        {
            get { return Preferences.Get(queuecallhistoryrowscountKey, queuecallhistoryrowscountDefault); }
            set { Preferences.Set(queuecallhistoryrowscountKey, value); }
        }

        /// <summary>
        /// Falls back to NumberHelper.TodayCalendarDefaultHours until stored.
        /// </summary>
        public static int TodayCalendarDefaultHours
        {
            get { return Preferences.Get(todaycalendardefaulthoursKey, todaycalendardefaulthoursDefault); }
            set { Preferences.Set(todaycalendardefaulthoursKey, value); }
        }

        /// <summary>
        /// Returns the DateTime captured at class initialisation until a date is stored.
        /// </summary>
        public static System.DateTime CalendarPresentDate
        {
            get { return Preferences.Get(calendarpresentdateKey, calendarpresentdateDefault); }
            set { Preferences.Set(calendarpresentdateKey, value); }
        }

        /// <summary>
        /// With nothing stored, this is seven days after CalendarPresentDate's fallback.
        /// </summary>
        public static System.DateTime CalendarComingDate
        {
            get { return Preferences.Get(calendarcomingdateKey, calendarcomingdateDefault); }
            set { Preferences.Set(calendarcomingdateKey, value); }
        }

        /// <summary>
        /// With nothing stored, this is seven days before QueueCallHistoryPresentDate's fallback.
        /// </summary>
        public static System.DateTime QueueCallHistoryPastDate
        {
            get { return Preferences.Get(queuecallhistorypastdateKey, queuecallhistorypastdateDefault); }
            set { Preferences.Set(queuecallhistorypastdateKey, value); }
        }

        /// <summary>
        /// Returns the captured Today until a date is stored.
        /// </summary>
        public static System.DateTime QueueCallHistoryPresentDate
        {
            get { return Preferences.Get(queuecallhistorypresentdateKey, queuecallhistorypresentdateDefault); }
            set { Preferences.Set(queuecallhistorypresentdateKey, value); }
        }

        /// <summary>
        /// Stored as an int, so reordering or renumbering Theme members changes which theme an
        /// already stored number maps to.
        /// </summary>
        public static Theme ThemeOption
        {
            // The cast does not check the range, so a stored number with no matching Theme member
            // comes back as that raw numeric value. Unset reads as Theme.Dark.
            get { return (Theme) Preferences.Get("ThemeOption", (int) Theme.Dark); }
            set { Preferences.Set("ThemeOption", (int) value); }
        }
        #endregion

    }
}
