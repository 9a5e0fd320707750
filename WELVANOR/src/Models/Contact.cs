using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Linq;
using WELVANOR.Services;
using WELVANOR.Helpers;
using WELVANOR.Converters;
using Newtonsoft.Json;
using WELVANOR.Resx;

namespace WELVANOR.Models {
    /// <summary>
    /// Contact built from one or more phone items, optionally an employee, and one or more
    /// departments; many derived values are cached on first read.
    /// </summary>
    public class Contact : BaseModel {
        string belongingdepartmentsstring;
        /// <summary>
        /// Belonging departments of this beautified contact
        /// </summary>
        public List<DContact> BelongingDepartments { get; set; } = new List<DContact>();

        /// <summary>
        /// Default constructor
        /// </summary>
        public Contact() {
            // ItemType is set here too so both constructors leave it explicit.
            ItemType = ContactItemType.Default;
        }

        /// <summary>
        /// Creates a contact that belongs to a single department
        /// </summary>
        public Contact(string name, string fakeID, string department, List<Mivonixem> mivonixems, EmployeeState employeeState = EmployeeState.Available, ContactItemType itemtype = ContactItemType.Default) {
            Name = name;
            FakeID = fakeID;
            // The DContact is given this contact before Mivonixems is set, so it must not read
            // phone items while being built.
            BelongingDepartments.Add(new DContact(this, department));
            Mivonixems = mivonixems;
            this.EmployeeState = employeeState;
            ItemType = itemtype;
        }

        public string BelongingDepartmentsAsString {
            get {
                // Cached on first read; departments added afterwards are not reflected. Example:
                // "Sales", "IT" gives "Sales IT " with a trailing space.
                if (belongingdepartmentsstring == null) {
                    belongingdepartmentsstring = string.Empty;
                    foreach (DContact dc in BelongingDepartments) {
                        belongingdepartmentsstring = string.Format("{0}{1} ", belongingdepartmentsstring, dc.DepartmentName);
                    }
                }
                return belongingdepartmentsstring;
            }

        }

        /// <summary>
        /// Name of this contact
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Item type
        /// Default : Normal contacts 
        /// Custon  : Having been added by editing or creating contact by hand 
        /// SpeedDial : Speed Dial Contact
        /// </summary>
        public ContactItemType ItemType { get; set; }

        /// <summary>
        /// Employee information(Job title, image, etc.)
        /// </summary>
        public Employee Employee { get; set; }

        /// <summary>
        /// Starts as Available so contacts without an employee show as reachable.
        /// </summary>
        EmployeeState employeeState = EmployeeState.Available;
        /// <summary>
        /// Employee state
        /// </summary>
        public EmployeeState EmployeeState {
            get {
                return employeeState;
            }
            set {
                SetProperty(ref employeeState, value);
            }
        }

        /// <summary>
        /// Command for making history list of selected item.
        /// </summary>
        public ICommand CallHistoryCommand { get; set; }

        ImageUri imageuri;
        /// <summary>
        /// This is a kind of serialized image notation. It will return image path for displaying, if it has own image.
        /// </summary>
        public ImageUri ImageUri {
            get {
                return imageuri;
            }
            set {
                SetProperty(ref imageuri, value);
            }
        }

        /// <summary>
        /// True when opened detail view or call history.
        /// </summary>
        public RowMode RowMode { get; set; }

        bool isvisible = true;
        /// <summary>
        /// Is contact visible
        /// </summary>
        public bool IsVisible {
            get {
                return isvisible;
            }
            set {
                SetProperty(ref isvisible, value);
            }
        }

        /// <summary>
        /// Timer is for delayed auto-calling.(Onekey & Calendar key )
        /// </summary>
        public TimerHelper CalendarTimer { get; set; }

        bool isfavorite = false;
        /// <summary>
        /// Favorite flag
        /// </summary>
        public bool IsFavorite {
            get {
                return isfavorite;
            }
            set {
                SetProperty(ref isfavorite, value);
            }
        }

        List<Mivonixem> mivonixems;
        /// <summary>
        /// Phone items shown for this contact
        /// </summary>
        public List<Mivonixem> Mivonixems {
            get {
                return mivonixems;
            }
            set {
                SetProperty(ref mivonixems, value);
            }
        }

        /// <summary>
        /// Holds DDI and speed dial items too; CombineData parents these, not only Mivonixems.
        /// </summary>
        List<Mivonixem> redundantmivonixems;
        /// <summary>
        /// All phone items of this contact, including DDI and speed dial
        /// </summary>
        public List<Mivonixem> RedundantMivonixems {
            get {
                return redundantmivonixems;
            }
            set {
                SetProperty(ref redundantmivonixems, value);
            }
        }

        string fakeid;
        /// <summary>
        /// Fake ID
        /// </summary>
        public string FakeID {
            get {
                // Cached on first read, so Employee, Name and Mivonixems must be set beforehand.
                // Example: no employee, Name "Reception", first extension "100" gives
                // "Reception100".
                if (fakeid == null) {
                    fakeid = (this.Employee != null) ? this.Employee.ID.ToString() : string.Format("{0}{1}",this.Name, this.Mivonixems?.FirstOrDefault()?.Extension);
                }
                return fakeid;
            }
            set {
                fakeid = value;
            }
        }

        string detail;
        /// <summary>
        /// Detail information, Jobtitle + Email + MetaData(Hobbies)
        /// </summary>
        public string Detail {
            get {
                if (detail== null ) {
                    // Cached; three lines even when parts are empty, e.g. "\n\n" with nothing
                    // known.
                    detail = string.Format("{0}\n{1}\n{2}", Jobtitle, AvailableEmail, MetaData);
                }
                return detail;
            }
            set {
                detail = value;
            }
        }

        string jobtitle;
        /// <summary>
        /// Job title
        /// </summary>
        public string Jobtitle {
            get { 
                if (jobtitle == null) {
                    if (string.IsNullOrEmpty(Employee?.Jobtitle)) {
                        jobtitle = string.Empty;
                    } else {
                        jobtitle = Employee.Jobtitle;
                    }
                }
                return jobtitle;
            }
            set {
                jobtitle = value;
            }
        }

        string metadata;
        /// <summary>
        /// Meta Data includes : Hobby and ...
        /// </summary>
        public string MetaData {
            get {
                if (metadata == null) {
                    if (string.IsNullOrEmpty(Employee?.MetaData)) {
                        metadata = string.Empty;
                    } else {
                        metadata = Employee.MetaData;
                    }
                }
                return metadata;
            }
            set {
                metadata = value;
            }
        }

        /// <summary>
        /// Cached once computed; setting Employee or Mivonixems later does not change it.
        /// </summary>
        string availiblename;
        /// <summary>
        /// Employee name if possible or at least one Mivonixem name,
        /// but there is no harm not to have a name.
        /// </summary>
        public string AvailableName {
            get {
                if(availiblename != null) {
                    return availiblename;
                }
                if (Employee != null) {
                    availiblename = Employee.Name;
                    return availiblename;
                } else {
                    // Without an employee, Mivonixems must be non-null and non-empty or this
                    // throws.
                    foreach (var item in Mivonixems) {
                        if (!string.IsNullOrEmpty(item.Name)) {
                            availiblename = item.Name;
                            return availiblename;
                        }
                    }
                    // Falls back to the first item's extension, then to an empty string.
                    availiblename = Mivonixems[0]?.Extension;
                    if(availiblename == null) {
                        availiblename = "";
                    }
                    return availiblename;
                }
            }
            set {
                availiblename = value;
            }
        }
        string availableEmail;
        /// <summary>
        /// Fetches first email it can fetch.
        /// Email is not mendatory field
        /// </summary>
        public string AvailableEmail{
            get {
                if (availableEmail != null) {
                    return availableEmail;
                }
                if (Employee != null) {
                    availableEmail = Employee.Email;
                } else {
                    // Uses the deduplicated e-mail list, so the first distinct address wins.
                    if (MivonixemAsEmail.Count > 0) {
                        availableEmail = mivonixemsasemail[0].Email;
                    } else {
                        availableEmail = "";
                    }
                }
                return availableEmail;
            }
            set {
                availableEmail = value;
            }
        }

        /// <summary>
        /// Name with item type
        /// </summary>
        public string NameWithItemType {
            get {
                switch (ItemType) {
                    case ContactItemType.Default:
                        return Name;
                    case ContactItemType.Custom:
                        // Two spaces separate the name from the bracketed type label.
                        return string.Format("{0}  ({1})", Name, AppResources.CustomContact);
                    case ContactItemType.SpeedDial:
                        return string.Format("{0}  ({1})", Name, AppResources.SpeedDial);
                    default:
                        return Name;
                }
            }
        }

        List<Mivonixem> mivonixemsasextension;
        /// <summary>
        /// Extension list
        /// </summary>
        public List<Mivonixem> MivonixemsAsExtension {
            get {
                // This and the following lists are cached on first read; later changes to
                // Mivonixems are not picked up, and Mivonixems must not be null.
                if (mivonixemsasextension == null) {
                    mivonixemsasextension = Mivonixems.Where(x => (!string.IsNullOrEmpty(x.Extension)) && (x.PhoneType == PhoneType.Extension)).ToList();
                }
                return mivonixemsasextension;
            }
        }

        List<Mivonixem> mivonixemsasnumber;
        /// <summary>
        /// Mobile number list
        /// </summary>
        public List<Mivonixem> MivonixemsAsNumber {
            get {
                if (mivonixemsasnumber == null) {
                    mivonixemsasnumber = Mivonixems.Where(x => (!string.IsNullOrEmpty(x.Number)) && (x.PhoneType == PhoneType.Mobile)).ToList();
                }
                return mivonixemsasnumber;
            }
        }

        List<Mivonixem> mivonixemsasemail;
        /// <summary>
        /// Email list
        /// </summary>
        public List<Mivonixem> MivonixemAsEmail {
            get {
                if (mivonixemsasemail == null) {
                    // Addresses are grouped ignoring case and surrounding spaces; the first item
                    // of each group is kept.
                    mivonixemsasemail = Mivonixems.Where(x => !string.IsNullOrEmpty(x.Email))
                                                       .GroupBy(x => x.Email.Trim().ToUpper())
                                                       .Select(grp => grp.FirstOrDefault())
                                                       .ToList();
                }
                return mivonixemsasemail;
            }
        }

        List<Mivonixem> mivonixemsasddi;
        /// <summary>
        /// DDI number list
        /// </summary>
        public List<Mivonixem> MivonixemsAsDDI {
            get {
                if (mivonixemsasddi == null) {
                    // Returns a fresh empty list while RedundantMivonixems is null; that empty
                    // result is not cached.
                    mivonixemsasddi = RedundantMivonixems?.Where(x => !string.IsNullOrEmpty(x.Number) && x.IsDDI && !x.IsSpeeddial).ToList();
                }
                return mivonixemsasddi == null ? new List<Mivonixem>() : mivonixemsasddi;
            }
        }

        List<Mivonixem> mivonixemasspeeddial;
        /// <summary>
        /// SpeeDial number list
        /// </summary>
        public List<Mivonixem> MivonixemsAsSpeedDial {
            get {
                if (mivonixemasspeeddial == null) {
                    // An item flagged both DDI and speed dial appears in neither list.
                    mivonixemasspeeddial = RedundantMivonixems?.Where(x => !string.IsNullOrEmpty(x.Number) && (!x.IsDDI) && x.IsSpeeddial).ToList();
                }
                return mivonixemasspeeddial == null ? new List<Mivonixem>() : mivonixemasspeeddial;
            }
        }

        /// <summary>
        /// Any mobile number
        /// </summary>
        public bool HasAnyMobileNumber {
            get {
                return MivonixemsAsNumber.Count > 0;
            }
        }

        /// <summary>
        /// Only one mobile number
        /// </summary>
        public bool HasOneMobileNumber {
            get {
                return MivonixemsAsNumber.Count == 1;
            }
        }

        /// <summary>
        /// More than two mobile numbers
        /// </summary>
        public bool HasManyMobileNumbers {
            get {
                return MivonixemsAsNumber.Count > 1;
            }
        }

        MivonixemState prioritizedmivonixemState;
        /// <summary>
        /// Prioritized phone-item state
        /// </summary>
        public MivonixemState PrioritizedMivonixemState {
            get {
                return prioritizedmivonixemState;
            }
            set {
                SetProperty(ref prioritizedmivonixemState, value);
            }
        }

        /// <summary>
        /// Find mivonixem that holds same mobile number or extension
        /// </summary>
        /// <param name="mobileOrExtension">Mobile number or Extension</param>
        public bool ContainsMobileOrExtension(string mobileOrExtension) {
            // Exact match only, unlike ContainsMobileNumber which matches substrings.
            if (string.IsNullOrEmpty(mobileOrExtension)) {
                return false;
            }
            return Mivonixems.Any(x => x.MobileOrExtension == mobileOrExtension);
        }

        /// <summary>
        /// Find mivonixem that holds same mobile number
        /// </summary>
        /// <param name="mobileNumber">Mobile number</param>
        public bool ContainsMobileNumber(string mobileNumber) {
            if (string.IsNullOrEmpty(mobileNumber)) {
                return false;
            }
            foreach (var phone in MivonixemsAsNumber) {
                // Substring match, so a partial number can match a longer one.
                if (phone.Number != null && (phone.Mobile_Extension_Or_Extension.Contains(mobileNumber))) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Find mivonixem that holds same extension
        /// </summary>
        /// <param name="extension">Extension</param>
        public bool ContainsExtension(string extension) {
            foreach (var phone in MivonixemsAsExtension) {
                if (!string.IsNullOrEmpty(phone.Extension) && phone.Extension == extension) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Find mivonixem that holds same email
        /// </summary>
        /// <param name="email">email</param>
        public bool ContainsEmail(string email) {
            foreach (var phone in MivonixemAsEmail) {
                // Case-insensitive substring match; email must not be null.
                if (phone.Email != null && phone.Email.ToUpper().Contains(email.ToUpper())) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Has MQTT connection after restored
        /// </summary>
        public void RefreshMivonixems() {
            // Skipped for empty lists, since the converter's result is dereferenced without a null
            // check.
            if (mivonixems != null && mivonixems.Count >= 1) {
                RaisePropertyChanged("Mivonixems");
                var converter = new PrioritizedMivonixemConverter();
                var prioritized_mivonixem = (Mivonixem)converter.Convert(Mivonixems, null, null, null);
                PrioritizedMivonixemState = prioritized_mivonixem.State;
            }
        }
        /// <summary>
        /// To string override
        /// </summary>
        public override string ToString() {
            return string.Format("{0}", Name);
        }

        public string GetMainExtension() {
            // Prefers the default item, then the first extension, then any item; throws on an
            // empty list.
            var mivonixem = Mivonixems.FirstOrDefault(x => x.IsDefault) ?? Mivonixems.FirstOrDefault(x => x.PhoneType == PhoneType.Extension) ?? Mivonixems.FirstOrDefault();
            return mivonixem.MobileOrExtension;
        }

        /// <summary>
        /// Requests the profile image of the employee, or sets the default image
        /// </summary>
        public async Task RequestEmployeeImage() {
            // Without an employee a default image is used instead of a server request.
            if (Employee != null) {
                EmployeeImageREST er = new EmployeeImageREST(Employee.ID);
                ImageUri = await er.RequestEmployeeImage();
            } else {
                ImageUri = new ImageUri(true);
            }
        }
    }
}
