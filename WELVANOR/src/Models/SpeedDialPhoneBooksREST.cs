/*
 * Loads speed-dial phone books for a contact and flattens them into Contact objects with
 * speed-dial Mivonixems. Request must run first so that Collection holds the groups that
 * GetSpeedDailContacts converts.
 */
using WELVANOR.Resx;
using WELVANOR.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace WELVANOR.Models
{
    public class SpeedDialPhoneBooksREST : ModelCollection<SpeedDialPhoneBook>
    {
        public SpeedDialPhoneBooksREST() : base(null)
        {
        }

        public async Task<DataResponseResult> Request(Contact contact)
        {
            // A null contact passes a null extension into the URI builder.
            BackendDataUri = RA.Uri.GetUriOfSpeedDialPhoneBooks(contact?.GetMainExtension());
            return await RequestAsync(HttpMethodType.Get);
        }

        public List<Contact> GetSpeedDailContacts()
        {
            List<Contact> speedDialContacts = new List<Contact>();

            foreach (var item in Collection)
            {
                string groupName = string.Empty;
                // Only the group named Speed Dial, in any letter case, gets the plain localized
                // label; e.g. a group named Sales gets the label followed by " (Sales)".
                if (item.GroupName.Equals("Speed Dial", StringComparison.CurrentCultureIgnoreCase))
                {
                    groupName = $"{AppResources.SpeedDial}";
                }
                else
                {
                    groupName = $"{AppResources.SpeedDial} ({item.GroupName})";
                }

                foreach (var speedDialContact in item.Contacts)
                {
                    List<Mivonixem> listOfPhones = new List<Mivonixem>();
                    // IDs get a _sd suffix, e.g. 42 becomes "42_sd". Every speed-dial contact
                    // starts Available and uses its group label as its job title.
                    var contact = new Contact(speedDialContact.ContactName, $"{speedDialContact.ID}_sd", groupName, listOfPhones, EmployeeState.Available, ContactItemType.SpeedDial)
                    {
                        Jobtitle = groupName
                    };

                    foreach (var speedDialPhone in speedDialContact.Phones)
                    {
                        // Parent is assigned before State in the initializer, so setting State to
                        // Online pushes it onto the StateStack and calls RefreshMivonixems on this
                        // contact.
                        Mivonixem phone = new Mivonixem()
                        {
                            Parent = contact,
                            IsSpeeddial = true,
                            Email = speedDialPhone.Email,
                            Extension = speedDialPhone.Extension,
                            Name = speedDialPhone.Name,
                            Number = speedDialPhone.Number,
                            PhoneType = speedDialPhone.PhoneType,
                            State = MivonixemState.Online
                        };
                        listOfPhones.Add(phone);
                    }

                    speedDialContacts.Add(contact);

                }
            }

            return speedDialContacts;
        }
    }
}
