/*
 * Reads the device address book into a flat list of name and number entries. Permission is checked
 * first and requested if needed; a denial or an unsupported platform shows an alert and stops
 * loading. Each phone of each contact that has at least one phone becomes its own LocalContact,
 * sorted by display name. Entries with the same name and number, ignoring dashes and spaces, are
 * merged before RaiseDataLoadCompleted signals listeners.
 */
using WELVANOR.Helpers;
using WELVANOR.Resx;
using Plugin.Contacts;
using Plugin.Contacts.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace WELVANOR.Models
{
    /// <summary>
    /// One dialable row: a contact name paired with a single phone number, its label and the
    /// contact's email addresses.
    /// </summary>
    public class LocalContact
    {
        public string Name { get; set; }
        public string Number { get; set; }
        public List<string> Emails { get; set; }
        public string Display { get; set; }
        public string Label { get; set; }
    }

    public class LocalContacts:BaseModel
    {

        public LocalContacts()
        {
            Collection = new List<LocalContact>();
        }

        public List<LocalContact> Collection { get; set; }

        /// <summary>
        /// https://forums.xamarin.com/discussion/comment/390053#Comment_390053
        ///https://forums.xamarin.com/discussion/181326/cached-permissions-request
        /// </summary>
        public async void TryLoadingLocalContacts()
        {
            // Any exception is logged rather than thrown. RaiseDataLoadCompleted is reached only
            // when permission was granted and the contact list was non-null.
            try
            {
                var localContacts = new List<Plugin.Contacts.Abstractions.Contact>();
                if (await IsPermissionGranted())
                {
                    CrossContacts.Current.PreferContactAggregation = false;
                    if (CrossContacts.Current.Contacts == null)
                    {
                        return;
                    }

                    foreach (Plugin.Contacts.Abstractions.Contact con in CrossContacts.Current.Contacts.ToList())
                    {
                        localContacts.Add(con);
                    }

                    // A contact with two phones yields two entries, e.g. "Ann  0151 2" and "Ann
                    // 0151 3"; Display joins the name and the number with two spaces.
                    foreach (Plugin.Contacts.Abstractions.Contact contact in localContacts.Where(x => x.Phones.Count >= 1).Distinct().OrderBy(x => x.DisplayName))
                    {
                        foreach (Plugin.Contacts.Abstractions.Phone phone in contact.Phones.Distinct())
                        {
                            var localContact = new LocalContact()
                            {
                                Name = contact.DisplayName,
                                Number = phone.Number,
                                Emails = contact.Emails?.Select(m => m.Address)?.ToList(),
                                Label = phone.Label,
                                Display = contact.DisplayName + "  " + phone.Number

                            };
                            Collection.Add(localContact);
                        }
                    }
                    // Deduplicates with LocalContactComparer: "Ann" with "0151-2 3" and "Ann" with
                    // "015123" collapse into one entry.
                    Collection = Collection.Distinct(new LocalContactComparer()).ToList();
                    RaiseDataLoadCompleted();
                }
            }
            catch (Exception ex)
            {
                LogHelper.I.Error("LocalContacts.LoadContacts() reading local contacts could not be completed.", ex);
            }

        }


        public static async Task<bool> IsPermissionGranted()
        {
            // A granted status skips the request dialog entirely.
            var permissionState = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Contacts);

            if (permissionState != PermissionStatus.Granted)
            {
                await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Contacts);
                var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Contacts);

                // If the result dictionary lacks a Contacts entry, the earlier non-granted status
                // stands and leads to the alert below.
                if (results.ContainsKey(Permission.Contacts))
                    permissionState = results[Permission.Contacts];
            }

            if (permissionState != PermissionStatus.Granted)
            {
                RA.Nav.DisplayAlert(AppResources.NoPermission, AppResources.NotPermissionToAccessLocalContacts, AppResources.Ok);
                return false;
            }

            if (!CrossContacts.Current.LoadSupported)
            {
                RA.Nav.DisplayAlert(AppResources.NotSupported, AppResources.LocalContactsNotSupported, AppResources.Ok);
                return false;
            }
            return true;
        }
    }
    /// <summary>
    /// Two entries are equal when their names match exactly and their numbers match after dashes
    /// and spaces are removed.
    /// </summary>
    public class LocalContactComparer : EqualityComparer<LocalContact>
    {
        public override bool Equals(LocalContact x, LocalContact y)
        {
            var numberx = x.Number.Replace("-", string.Empty).Replace(" ", string.Empty);
            var numbery = y.Number.Replace("-", string.Empty).Replace(" ", string.Empty);
            if (x.Name == y.Name && numberx == numbery)
            {
                return true;
            }

            return false;
        }

        public override int GetHashCode(LocalContact obj)
        {
            // Every non-null entry hashes to 1, so Distinct compares entries by Equals alone.
            return obj != null ? 1 : 0;
        }
    }
}
