/*
 * Builds the contact directory from three server sources. RequestData starts the location, phone
 * item and employee requests together, waits for all of them, then runs CombineData and calls
 * RaiseDataLoadCompleted. CombineData indexes phone items into the extension and number
 * dictionaries that FindMivonixem reads. It then groups the items into Contact objects, attaches
 * departments and parent links, and adds each contact to Collection and ContactDictionary, keyed
 * by FakeID, except the logged-in user's own contact. Dispose empties all of these lists and
 * dictionaries.
 */
using WELVANOR.Helpers;
using WELVANOR.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace WELVANOR.Models {
    public class Contacts : BaseModel {
        LogHelper log = LogHelper.CreateTagInstance("Contacts",LogTagType.RESTApi);
        /// <summary>
        /// Collection and ContactDictionary hold the same contacts; Add and AddRange keep them in
        /// step.
        /// </summary>
        public List<Contact> Collection { get; set; } = new List<Contact>();
        public Dictionary<string, Contact> ContactDictionary { get; set; } = new Dictionary<string, Contact>();

        #region Beautified contact 
        // This restful model fetches mivonixems that has Employee and without Employee

        public MivonixemsREST Mivonixems { get; private set; } = new MivonixemsREST();

        /// <summary>
        /// With Extension
        /// </summary>
        public Dictionary<string, Mivonixem> ExtensionMivonixemDictionary { get; set; } = new Dictionary<string, Mivonixem>();

        /// <summary>
        /// With Mobile Number
        /// </summary>
        public Dictionary<string, Mivonixem> NumberMivonixemDictionary { get; set; } = new Dictionary<string, Mivonixem>();

        /// <summary>
        /// Employees of this company
        /// </summary>
        public EmployeesREST Employees { get; private set; } = new EmployeesREST();

        /// <summary>
        /// Departments in this company
        /// </summary>
        public CompanyLocationsREST CompanyLocations { get; private set; } = new CompanyLocationsREST();

        /// <summary>
        /// Add a contact for idexing and make it searchable by name
        /// </summary>
        /// <param name="con">Contact model owned by this Contacts</param>
        public void Add(Contact con) {
            Collection.Add(con);
            // Dictionary.Add throws ArgumentException when the FakeID is already present, and by
            // then the contact is already in Collection. Reading FakeID here also caches it, so
            // Employee, Name and Mivonixems must be set before the call.
            ContactDictionary.Add(con.FakeID, con);
        }

        /// <summary>
        /// Add contacts for idexing and make it searchable by name
        /// </summary>
        /// <param name="list">Contact model list owned by this Contacts</param>
        public void AddRange(List<Contact> list) {
            // The whole list enters Collection before any key is added, so a duplicate FakeID
            // stops the loop with Collection holding more contacts than ContactDictionary.
            Collection.AddRange(list);
            foreach (var item in list) {
                ContactDictionary.Add(item.FakeID, item);
            }
        }

        /// <summary>
        /// Find a phone item by extension or number
        /// </summary>
        /// <param name="extensionOrNumber">Extension or number</param>
        /// <returns>Phone item instance, otherwise returns null</returns>
        public Mivonixem FindMivonixem(string extensionOrNumber, LogHelper  log = null) {
            Mivonixem pi = null;
            // Returning early keeps a null key away from ContainsKey, which throws on null.
            if (string.IsNullOrEmpty(extensionOrNumber)) {
                return null;
            }

            // The extension index is checked first, so a string present in both indexes resolves
            // to the extension item.
            if (ExtensionMivonixemDictionary.ContainsKey(extensionOrNumber)) {
                pi = ExtensionMivonixemDictionary[extensionOrNumber];
            } else {
                pi = NumberMivonixemDictionary.ValueOf(extensionOrNumber, log);// Extension Mobile OtherPhone
            }
            return pi;
        }

        /// <summary>
        /// Find a phone item by extension or number
        /// </summary>
        /// <param name="extension">Desired exact extension guess</param>
        /// <param name="otherNumber">Other number guess</param>
        /// <param name="log">Log, it is optional. It is for debugging purpose</param>
        /// <returns>Phone item instance, otherwise returns null</returns>
        public Mivonixem FindMivonixem(string extension, string otherNumber, LogHelper log = null) {
            Mivonixem pi = null;
            // Only the extension guess is checked for emptiness. The otherNumber guess is tried
            // only when the extension matches neither index. For example, extension "205" found
            // nowhere, with an empty otherNumber, returns null.
            if (string.IsNullOrEmpty(extension)) {
                return null;
            }
            if (ExtensionMivonixemDictionary.ContainsKey(extension)) {
                pi = ExtensionMivonixemDictionary[extension];
            } else if (NumberMivonixemDictionary.ContainsKey(extension)) {
                pi = NumberMivonixemDictionary[extension];
            } else {
                if (string.IsNullOrEmpty(otherNumber)) {
                    return null;
                }
                if (ExtensionMivonixemDictionary.ContainsKey(otherNumber)) {
                    pi = ExtensionMivonixemDictionary[otherNumber];
                } else {
                    pi = NumberMivonixemDictionary.ValueOf(otherNumber, log);// Extension Mobile OtherPhone
                }
            }
            return pi;
        }

        public async Task RequestData() {
            // All three requests are started before the first await, so they run at the same time.
            // CombineData needs all three collections, so it runs only after every await; an
            // exception from any request skips both CombineData and RaiseDataLoadCompleted.
            var locations = CompanyLocations.RequestAsync(HttpMethodType.Get);
            var mivonixems = Mivonixems.RequestAsync(HttpMethodType.Get);
            var employees = Employees.RequestData();
            await locations;
            await mivonixems;
            await employees;
            CombineData();
            RaiseDataLoadCompleted();
        }

        public void AddMivonixemToDictionary(Mivonixem item) {
            // Only Extension-type items with an extension, and Mobile-type items with a number,
            // are indexed; items of other phone types stay out of both dictionaries.
            if (!string.IsNullOrEmpty(item.Extension) && item.PhoneType == PhoneType.Extension) {
                ExtensionMivonixemDictionary.TryAdd(item.Extension, item, log);
            }
            if (!string.IsNullOrEmpty(item.Number) && item.PhoneType == PhoneType.Mobile) {
                NumberMivonixemDictionary.TryAdd(item.Number, item, log);
            }
        }

        public void AddMivonixemsToDictionary(List<Mivonixem> mivonixemList) {
            foreach (var item in mivonixemList) {
                AddMivonixemToDictionary(item);
            }
        }

        void CombineData() {
            // The lookup indexes are filled from CleanedMivonixems, while the contacts below are
            // built from Collection.
            AddMivonixemsToDictionary(Mivonixems.CleanedMivonixems);
            log.Info("Trying to combine data of Mivonixem and Employee");
            var mivonixemsWithIDList = Mivonixems.Collection;
            // Items with an employee ID become one contact per ID. If no employee has that ID, emp
            // is null, which leaves Name and Employee null. Mivonixems drops DDI and speed dial
            // items while RedundantMivonixems keeps them, and groups left with no shown items are
            // discarded.
            var beautifiedcontact_employees = mivonixemsWithIDList.Where(x => x.EmployeeID != null)
                .GroupBy(a => a.EmployeeID)
                .Select(a => {
                    var emp = Employees.Collection.FirstOrDefault(b => 
                        b.ID == a.Key);
                    return new Contact() {
                        Name = emp?.Name,
                        Employee = emp,
                        Mivonixems = a.ToList().Where(p => (!p.IsDDI && !p.IsSpeeddial)).ToList(),// By default DDI must not be shown
                        RedundantMivonixems = a.ToList()
                    };
                }).Where(c => c.Mivonixems?.Count >= 1);

            // Items without an employee are grouped by Name, or by Extension when Name is empty.
            // For example, two unnamed items with extension "300" form one contact named "300".
            var beautifiedcontact_mivonixems = mivonixemsWithIDList.Where(x => x.EmployeeID == null)
                .GroupBy(a => string.IsNullOrEmpty(a.Name) ? a.Extension : a.Name)
                .Select(x => new Contact() {
                    Name = x.Key,
                    Mivonixems = x.ToList().Where(p => (!p.IsDDI && !p.IsSpeeddial)).ToList(),
                    RedundantMivonixems = x.ToList()
                }).Where(c => c.Mivonixems?.Count >= 1);

            // ToList runs the lazy queries once, so the loop below edits the same Contact
            // instances it later adds; enumerating the queries again would build new ones.
            var finalBeautifiedcontact = beautifiedcontact_employees.Union(beautifiedcontact_mivonixems).ToList();
          
            for (int i = 0; i < finalBeautifiedcontact.Count(); i++) {
                var contact = finalBeautifiedcontact[i];

                // A contact with no employee, or an employee with no locations, gets a single
                // department named Settings.CompanyName. Otherwise it gets one department per
                // location, named by its full path up to the parent.
                if (contact.Employee == null || contact.Employee?.CompanyLocations.Count == 0) {
                    //Employee is null or has no department, which means it has no department to be group.
                    var dcontact = new DContact(contact, Settings.CompanyName);
                    contact.BelongingDepartments.Add(dcontact);
                } else {
                    foreach (var cl in contact.Employee.CompanyLocations) {// CompanyLocation
                        var dcontact = new DContact(contact, CompanyLocations.GetDepartmentFullNameUptoParent(cl));
                        contact.BelongingDepartments.Add(dcontact);
                    }
                }
                // Name is empty when the employee record was not found. Each contact keeps at
                // least one shown item, so AvailableName can fall back to a phone item name or
                // extension without failing on an empty list.
                if (string.IsNullOrEmpty(contact.Name)) {
                    contact.Name = contact.AvailableName;
                }
                if (contact.Employee == null) {
                    contact.EmployeeState = EmployeeState.Available;// Default
                } else {
                    // StateID is cast directly, so every integer gives an EmployeeState value.
                    contact.EmployeeState = (EmployeeState)contact.Employee.StateID;
                    contact.Employee.Parent = contact;
                }
                // RedundantMivonixems is used so that DDI and speed dial items also get their
                // parent contact.
                foreach (var item in contact.RedundantMivonixems) {
                    item.Parent = contact;
                }

                // The contact matching Settings.EmployeeID is stored in RA.L.LoggedInContact and
                // is never added to Collection or ContactDictionary.
                if(contact.Employee?.ID == Settings.EmployeeID) {// My Information
                    RA.L.LoggedInContact = contact;
                } else {
                    Add(contact);
                } 
               
            }
            log.Info("Data of Mivonixem and Employee has been combined successfully");
        }

        public void Dispose() {
            this.Collection.Clear();
            this.ContactDictionary.Clear();
            // The REST collections use null-conditional calls because they may still be null when
            // nothing was loaded.
            this.Mivonixems.Collection?.Clear();
            this.ExtensionMivonixemDictionary.Clear();
            this.NumberMivonixemDictionary.Clear();
            this.Employees.Collection?.Clear();
            this.CompanyLocations.Collection?.Clear();
        }
        #endregion
    }

}
