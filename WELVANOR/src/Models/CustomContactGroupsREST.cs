/*
 * Loads custom contact groups from the custom contacts address through ModelCollection.
 * GetCustomContacts turns them into Contact objects of the Custom item type, one per
 * CustomContact, with one Mivonixem per CustomPhone.
 */
using WELVANOR.Resx;
using System;
using System.Collections.Generic;

namespace WELVANOR.Models {
    public class CustomContactGroupsREST : ModelCollection<CustomContactGroup> {
        /// <summary>
        /// Custom Contact Group
        /// </summary>
        public CustomContactGroupsREST() : base(RA.Uri.GetUriOfCustomContacts()) {

        }

        /// <summary>
        /// Gets Custom Contact List
        /// </summary>
        public List<Contact> GetCustomContacts() {
            List<Contact> ret = new List<Contact>();
            foreach (var cg in Collection) {
                string group = cg.GroupName;
                foreach (var cc in cg.Contacts) {
                    List<Mivonixem> numbers = new List<Mivonixem>();
                    // FakeID is the contact ID plus "_cs", so ID 12 gives "12_cs". This keeps it
                    // from matching the employee IDs used as FakeID in Contacts.
                    Contact contact = new Contact(cc.ContactName, string.Format("{0}_cs", cc.ID),group, numbers, EmployeeState.Available, ContactItemType.Custom);
                    foreach (var cp in cc.Phones) {
                        Mivonixem item = new Mivonixem {
                            Parent = contact,
                            Email = cp.Email,
                            Extension = cp.Extension,
                            Name = cp.Name,
                            Number = cp.IsMobile ? cp.Extension : string.Empty,
                            PhoneType = cp.PhoneType,
                            State = MivonixemState.Online,
                        };
                        numbers.Add(item);
                    }
                    ret.Add(contact);
                }
            }
            return ret;
        }
    }
}
