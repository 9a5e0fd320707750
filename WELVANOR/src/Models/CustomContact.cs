/*
 * Holds one hand-made address-book contact with its phone entries. The constructor starts Phones
 * as an empty list, so callers can add entries at once unless Phones is later set to null.
 */
using System;
using System.Collections.Generic;

namespace WELVANOR.Models {
    /// <summary>
    /// Custom Contact(Like Address Book Contact)
    /// </summary>
    public class CustomContact : BaseModel {        
        public CustomContact() {
            Phones = new List<CustomPhone>();
        }

        public int ID { get; set; }
        public int CompanyID { get; set; }
        public int ContactGroupID { get; set; }
        public string ContactName { get; set; }
        public string CustomCompanyName { get; set; }
        public string Address { get; set; }
        public List<CustomPhone> Phones { get; set; }
        public DateTime LastEdit { get; set; }
        public string LastEditUser { get; set; }
    }
}
