// Stand-in for the Plugin.Contacts package (the phone's address book): the contacts are read from
// a JSON file the host names (stubs/Host/device-contacts.json).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace Plugin.Contacts.Abstractions
{
    public class Phone
    {
        public string Number { get; set; }
        public string Label { get; set; }
    }

    public class Email
    {
        public string Address { get; set; }
    }

    public class Contact
    {
        public string DisplayName { get; set; }
        public List<Phone> Phones { get; set; } = new List<Phone>();
        public List<Email> Emails { get; set; } = new List<Email>();
    }
}

namespace Plugin.Contacts
{
    using Plugin.Contacts.Abstractions;

    public class AddressBook
    {
        /// <summary>The JSON file holding the device's contacts.</summary>
        public string FilePath { get; set; }

        public bool PreferContactAggregation { get; set; }

        public bool LoadSupported => true;

        public IQueryable<Contact> Contacts =>
            (string.IsNullOrEmpty(FilePath) || !File.Exists(FilePath)
                ? new List<Contact>()
                : JsonConvert.DeserializeObject<List<Contact>>(File.ReadAllText(FilePath))).AsQueryable();
    }

    public static class CrossContacts
    {
        public static AddressBook Current { get; } = new AddressBook();
    }
}
