/*
 * Holds a named group of custom contacts. GetCustomContacts uses GroupName as the single
 * department of each contact in the group, and the constructor gives an empty Contacts list.
 */
using WELVANOR.Services;
using System;
using System.Collections.Generic;

namespace WELVANOR.Models {
    /// <summary>
    /// Custom Contact Group(Like Address Book)
    /// </summary>
    public class CustomContactGroup : BaseModel {
        public CustomContactGroup() {
            Contacts = new List<CustomContact>();
        }

        public int CompanyID { get; set; }
        public int? EmployeeID { get; set; }
        public string GroupName { get; set; }
        public string GroupKey { get; set; }
        public List<CustomContact> Contacts { get; set; }
        public DateTime LastEdit { get; set; }
        public string LastEditUser { get; set; }
    }
}
