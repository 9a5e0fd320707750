/*
 * Holds an employee record with contact details, job title, metadata, state and company locations.
 * Contacts.CombineData sets Parent to the Contact built for this employee and casts StateID to
 * EmployeeState. CompanyLocations, empty by default, decides that contact's departments.
 */
using System.Collections.Generic;

namespace WELVANOR.Models {
    /// <summary>
    /// Business card management system
    /// </summary>
    public class Employee : BaseModel {
        public Contact Parent { get; set; }
        public int ID { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public int CompanyID { get; set; }
        public string Jobtitle { get; set; }
        public string MetaData { get; set; }
        public int StateID { get; set; }
        public List<CompanyLocation> CompanyLocations { get; set; } = new List<CompanyLocation>();
        string description;
        public string Description {
            get {
                return description;
            }
            set {
                // Description is the only member here that raises change notification, through
                // SetProperty.
                SetProperty(ref description, value);
            }
        }

        /// <summary>
        /// ToString
        /// </summary>
        public override string ToString() {
            return string.Format("{0}  Job:{1}", Name, Jobtitle);
        }
    }
}
