/*
 * Describes one phone entry of a custom contact. The constructor sets PhoneType to Fax, so an
 * entry stays Fax unless PhoneType is assigned afterward. IsMobile decides whether
 * GetCustomContacts copies Extension into Number.
 */
using System;

namespace WELVANOR.Models {
    /// <summary>
    /// Custom Phone Inforamation For Contact
    /// </summary>
    public class CustomPhone : BaseModel {
        public CustomPhone() {
            PhoneType = PhoneType.Fax;
        }

        public int CompanyID { get; set; }
        public string Name { get; set; }
        public string Extension { get; set; }

        public int ContactID { get; set; }
        public bool IsMobile { get; set; }
        public bool? IsFax { get; set; }
        public bool? IsCustom { get; set; }
        public bool IsGlobal { get; set; }
        public string Email { get; set; }
        public DateTime LastEdit { get; set; }
        public string LastEditUser { get; set; }
        public PhoneType PhoneType { get; set; }
    }
}
