/*
 * Backs the contacts list: once the app initializer signals that contacts and queues are loaded,
 * it fetches speed-dial and custom contacts, groups every contact under each department it belongs
 * to, and exposes the groups through ItemsSource. Hidden contacts, hidden departments and
 * favourites come from JSON lists in Settings and are applied when building
 * FilteredContactsGroups, which is what the list shows when no search is active. Typing three or
 * more characters swaps ItemsSource for a department-grouped search result that ignores those
 * hidden flags, and shortening the text swaps the saved filtered groups back. Refresh rebuilds the
 * filtered groups from the current settings.
 */
using WELVANOR.Helpers;
using WELVANOR.Models;
using WELVANOR.Resx;
using WELVANOR.Services;
using WELVANOR.Views;
using Newtonsoft.Json;
using static WELVANOR.RA;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using static WELVANOR.Helpers.MessagingCenterHelper;

namespace WELVANOR.ViewModels
{
    public class ContactsViewModel : BaseViewModel
    {

        #region search options
        /// <summary>
        /// Each flag adds one field to SearchSingleWord; a word matches a contact if any enabled
        /// field contains it, so with every flag off every search comes back empty.
        /// </summary>
        public bool SearchByName { get; set; } = true;

        public bool SearchByNumber { get; set; } = true;

        public bool SearchByExtension { get; set; } = true;

        public bool SearchByEmail { get; set; } = true;

        public bool SearchByTitle { get; set; } = true;

        public bool SearchByDepartment { get; set; } = true;

        public bool SearchByMetadata { get; set; } = true;

        #endregion

        private LogHelper log = LogHelper.CreateTagInstance(nameof(ContactsViewModel), LogTagType.RESTApi);

        public ContactsViewModel()
        {

            // When loading has already finished, the constructor returns before Contacts is
            // created, the load message is subscribed or any command is built, so those members
            // stay null on such an instance.
            if (IsDataLoadCompleted)
            {
                return;
            }
            this.Contacts = new Contacts();
            // The handler unsubscribes itself at the end of both its success and failure paths.
            MessagingCenter.Subscribe<AppInitializer>(subscriber: this, message: ContactsAndQueuesLoadCompleted, callback: ContactCollection_DataLoadCompleted);

            issearchoptionarrowvisible = Settings.IsSearchOptionVisible;

            ItemSelectedCommand = new Command<DContact>(async (DContact dContact) =>
            {
                var contact = dContact?.Contact;
                if (contact == null)
                {
                    return;
                }

                // IsBusy blocks a second tap while a page push is still being awaited; it is
                // cleared only after the push returns.
                if (IsBusy)
                {
                    return;
                }
                IsBusy = true;

                // The selection is stored on the shared RA.L.ContactsViewModel instance, which
                // need not be this object.
                RA.L.ContactsViewModel.CurrentSelectedContact = contact;

                // While transfer pages are showing, the detail opens as a modal on the transfer
                // flow's own navigation; if that navigation is null nothing is pushed, but IsBusy
                // is still reset.
                if (RA.L.TransfercallHandler.TransfercallPagesAppearingFlag)
                {
                    var transferNavigation = RA.L.TransfercallHandler.Navigation;
                    if (transferNavigation != null)
                    {
                        await transferNavigation.PushModal(new TransfercallContactDetailPage(contact), 0, nameof(ItemSelectedCommand));
                    }
                }
                else
                {
                    await PushAsync(new ContactDetailPage(contact));
                }
                IsBusy = false;

            });

            SearchTextChangedCommand = new Command<TextChangedEventArgs>((e) =>
            {

                var newvalue = e.NewTextValue;

                // A null value fails this comparison, so rows keep their mode on null; a
                // whitespace-only text of three or more characters also skips it, yet still
                // restores the filtered groups below.
                if (newvalue?.Length < 3)
                {
                    Contacts.Collection.ForEach(x => x.RowMode = RowMode.Default);
                }

                // Empty, blank or short text (below three characters) restores the saved filtered
                // groups rather than searching, so hidden departments and people stay hidden.
                if (string.IsNullOrWhiteSpace(newvalue) || newvalue.Length < 3)
                {
                    this.ItemsSource = this.FilteredContactsGroups;
                    return;
                }

                // Repeated events with unchanged text do not re-run the search.
                if (e.OldTextValue == newvalue)
                {
                    return;
                }

                // Rows switch to search mode only from three characters on.
                if (newvalue.Length >= 3)
                {
                    Contacts.Collection.ForEach(x => x.RowMode = RowMode.Search);
                }

                // SearchText is only updated here, so it keeps the last searched text after the
                // box is shortened below three characters.
                this.ItemsSource = Search(newvalue);
                this.SearchText = newvalue;

            });

            // The sender is expected to be the ExtendedLabel acting as the arrow; its glyph is
            // switched to one of two icon characters to match the new visibility.
            SearchOptionCommand = new Command((sender) =>
            {
                IsSearchOptionFieldsVisible = !IsSearchOptionFieldsVisible;

                if (IsSearchOptionFieldsVisible)
                {
                    ((WELVANOR.ExtendedControls.ExtendedLabel)sender).Text = "\ue89f";
                }
                else
                {
                    ((WELVANOR.ExtendedControls.ExtendedLabel)sender).Text = "\ue8a0";
                }

            });
        }
        public Contacts Contacts { get; }

        public List<WELVANOR.Helpers.Grouping<string, DContact>> ContactsGroups { get; set; }

        public Contact CurrentSelectedContact { get; set; }

        public ICommand ItemSelectedCommand { get; set; }

        public ICommand SearchTextChangedCommand { get; set; }

        public ICommand SearchOptionCommand { get; set; }

        private string searchtext;
        public string SearchText
        {
            get
            {
                return searchtext;
            }
            set
            {
                SetProperty(ref searchtext, value);
            }
        }

        public List<WELVANOR.Helpers.Grouping<string, DContact>> FilteredContactsGroups { get; set; }

        private IEnumerable itemssource;
        public IEnumerable ItemsSource
        {
            get
            {
                return itemssource;
            }
            set
            {
                SetProperty(ref itemssource, value);
            }
        }

        private bool issearchoptionarrowvisible;
        public bool IsSearchOptionArrowVisible
        {
            get
            {
                return issearchoptionarrowvisible;
            }
            set
            {
                SetProperty(ref issearchoptionarrowvisible, value);
            }
        }

        private bool issearchoptionfieldsvisible;
        public bool IsSearchOptionFieldsVisible
        {
            get
            {
                return issearchoptionfieldsvisible;
            }
            set
            {
                SetProperty(ref issearchoptionfieldsvisible, value);
            }
        }

        void ContactCollection_DataLoadCompleted(object sender)
        {

            
            // The work is moved to the main thread because it updates bound properties and may
            // show an alert.
            Device.BeginInvokeOnMainThread(async () =>
            {
                // A false result means no contact is linked to the logged-in user; the user is
                // logged out and grouping is skipped.
                if (!await InitializeContacts())
                {
                    UserAuth.LogoutButKeepUserData();
                    MessagingCenter.Unsubscribe<AppInitializer>(subscriber: this, message: ContactsAndQueuesLoadCompleted);
                    return;
                }

                // A contact with several department entries yields one DContact per department and
                // so appears in several groups, e.g. a contact in Sales and Support shows under
                // both; groups are ordered by department name and members by contact name.
                IEnumerable<Helpers.Grouping<string, DContact>> collection =
                 from contact in Contacts.Collection

                 from dContact in contact.BelongingDepartments
                 let x = new
                 {
                     contact = contact,
                     dContact = dContact
                 }
                 orderby x.dContact.DepartmentName, x.dContact.Contact.Name

                 group x.dContact by x.dContact.DepartmentName into contactGroup
                 select new Grouping<string, DContact>(contactGroup.Key, contactGroup);

                // ContactsGroups keeps every department, hidden or not, because
                // GetFilteredContactsGroups marks hidden groups on it and
                // GetInvisibleGroupsIdAsString reads those marks back.
                ContactsGroups = new List<Grouping<string, DContact>>(collection);

                // The filtered list is kept separately so that short search text can restore it
                // without regrouping.
                this.ItemsSource = FilteredContactsGroups = GetFilteredContactsGroups();

                RaiseDataLoadCompleted(sender, null);

                MessagingCenter.Unsubscribe<AppInitializer>(subscriber: this, message: ContactsAndQueuesLoadCompleted);
                log.Info(nameof(ContactsViewModel), "Contacts collection has been grouped successfully");
            });
        }

        async Task<bool> InitializeContacts()
        {

            // Both requests are started before either is awaited, so they run concurrently; their
            // contacts are then added in a fixed order, speed-dial first.
            var SpeedDialPhoneBooks = new SpeedDialPhoneBooksREST();
            var CustomContactGroups = new CustomContactGroupsREST();

            var speedDialPhoneBooksTask = SpeedDialPhoneBooks.Request(RA.L.LoggedInContact);
            var CustomContactGroupsTask = CustomContactGroups.RequestAsync(HttpMethodType.Get);

            await speedDialPhoneBooksTask;
            await CustomContactGroupsTask;

            Contacts.AddRange(SpeedDialPhoneBooks.GetSpeedDailContacts());
            Contacts.AddRange(CustomContactGroups.GetCustomContacts());

            // GetFavoriteContactsIdAsList returns an empty list rather than null; a contact
            // becomes a favourite when its FakeID appears in that list.
            var favoritesId = GetFavoriteContactsIdAsList();
            foreach (var contact in Contacts.Collection)
            {
                // Each contact gets its own command, which opens its call history with the row
                // count taken from Settings.
                contact.CallHistoryCommand = new Command(async () =>
                {
                    await PushAsync(new CallHistoryPage(new Models.PhonesNumbers(contact), Settings.OthersExtensionCallHistoryRowsCount, "MyCallHistoryPage"));
                });

                if (favoritesId != null)
                {
                    if (favoritesId.Where(x => x == contact.FakeID).Any())
                    {
                        contact.IsFavorite = true;
                    }
                }
            }

            // This check comes after the contacts are added, so on failure they stay in Contacts
            // while the caller logs out.
            if (RA.L.LoggedInContact == null)
            {
                await Nav.DisplayAlert(AppResources.FatalError, AppResources.NoContactIsLinkedToLoggedInUser, AppResources.Ok);
                return false;
            }

            RA.L.LoggedInContact?.RequestEmployeeImage();
            return true;
        }


        /// <summary>
        /// Builds the groups shown when no search is active. Saved hidden department keys mark
        /// matching entries in ContactsGroups as hidden, and saved hidden FakeIDs mark contacts
        /// hidden; flags are only set to false here, never back to true. The result groups visible
        /// contacts' department entries, drops any department named in the hidden list and sorts
        /// the groups by key. Uses ContactsGroups, which is set once loading has completed.
        /// </summary>
        public List<Helpers.Grouping<string, DContact>> GetFilteredContactsGroups()
        {

            //filtering contacts groups by group visibility Key
            List<string> groupsKeys = GetInvisibleGroupsIdAsList();
            foreach (var key in groupsKeys)
            {
                var contactsgroup = ContactsGroups.FirstOrDefault(x => x.Key == key);
                if (contactsgroup != null)
                {
                    contactsgroup.IsVisible = false;
                }
            }

            IQueryable<Contact> collection = Contacts.Collection.AsQueryable();

            //filtering contacts by contact visibility
            List<string> contactsKeys = GetInvisibleContactsIdAsList();
            foreach (var key in contactsKeys)
            {
                Contact contact;
                // An ID with no entry in ContactDictionary leaves contact null and is skipped.
                Contacts.ContactDictionary.TryGetValue(key, out contact);
                if (contact != null)
                {
                    contact.IsVisible = false;
                }
            }

            List<WELVANOR.Helpers.Grouping<string, DContact>> GroupingResult =
                (from contact in collection
                 where contact.IsVisible == true
                 from dContact in contact.BelongingDepartments
                 orderby dContact.DepartmentName, dContact.Contact.Name
                 where groupsKeys.Any(g => g == dContact.DepartmentName) == false
                 group dContact by dContact.DepartmentName into contactGroup

                 select new Helpers.Grouping<string, DContact>(contactGroup.Key, contactGroup.ToList())
                ).AsQueryable().ToList();

            GroupingResult = GroupingResult.OrderBy(x => x.Key).ToList();

            // Favourites is always first. It ignores hidden flags and uses each favourite's first
            // department entry, so a favourite with no department is skipped.
            if (Settings.IsFavoriteContactsEnabled)
            {
                //Favorites
                var favoritesGroup =
                    from contact in collection
                    where contact.IsFavorite == true
                    let dContact = contact.BelongingDepartments.FirstOrDefault()
                    where dContact != null
                    orderby dContact.Contact.Name
                    select dContact;

                GroupingResult.Insert(0, new Grouping<string, DContact>(AppResources.Favorites, favoritesGroup));
            }

            return GroupingResult;
        }

        /// <summary>
        /// Expects at least one non-blank word, and words are split on spaces only; the command in
        /// this class calls it only with text of three or more characters that is not all
        /// whitespace. The first word gives the starting set and each further word intersects it,
        /// so a contact must match every word, each in any enabled field: for "ann sales", a
        /// contact named Ann in a Sales department is kept, while an Ann with no field containing
        /// "sales" is dropped. Results are regrouped by department without the hidden or favourites
        /// handling of GetFilteredContactsGroups.
        /// </summary>
        public IEnumerable Search(string searchText)
        {
            List<WELVANOR.Models.Contact> matchedContacts = new List<WELVANOR.Models.Contact>();
            List<string> searchWords = searchText.Split(' ').ToList().FindAll(x => !string.IsNullOrWhiteSpace(x));

            var firstWord = searchWords.FirstOrDefault();
            matchedContacts = SearchSingleWord(firstWord).ToList();
            searchWords.RemoveAt(0);

            foreach (var word in searchWords)
            {
                //Search is performed by twos: first word of serch request with next word of search request
                matchedContacts = matchedContacts.Intersect(SearchSingleWord(word)).ToList();
            }

            return new List<Helpers.Grouping<string, DContact>>(
                from contact in matchedContacts
                from dContact in contact.BelongingDepartments
                orderby dContact.DepartmentName, dContact.Contact.Name
                group dContact by dContact.DepartmentName into contactGroup
                select new Helpers.Grouping<string, DContact>(contactGroup.Key, contactGroup.ToList())
            );
        }

        /// <summary>
        /// Returns the union of the matches for each enabled field, so a contact matching in
        /// several fields appears once. Name, title, department list and metadata are compared with
        /// both sides upper-cased, which makes them case-insensitive; number, extension and email
        /// matching is left to Contact's own methods. The queries run over the in-memory
        /// collection.
        /// </summary>
        IQueryable<WELVANOR.Models.Contact> SearchSingleWord(string word)
        {
            IQueryable<Contact> query = Enumerable.Empty<Contact>().AsQueryable<Contact>();


            if (SearchByName)
            {
                var quaryByName = from x in Contacts.Collection where x.Name.ToUpper().Contains(word.ToUpper()) select x;
                query = query.Union(quaryByName);
            }

            if (SearchByNumber)
            {
                var quaryByMobileNumber = from x in Contacts.Collection where x.ContainsMobileNumber(word) select x;
                query = query.Union(quaryByMobileNumber);
            }

            if (SearchByExtension)
            {
                var quaryByExtension = from x in Contacts.Collection where x.ContainsExtension(word) select x;
                query = query.Union(quaryByExtension);
            }

            if (SearchByEmail)
            {
                var quaryByEmail = from x in Contacts.Collection where x.ContainsEmail(word) select x;
                query = query.Union(quaryByEmail);
            }

            if (SearchByTitle)
            {
                var quaryByJobTitle = from x in Contacts.Collection where x.Jobtitle.ToUpper().Contains(word.ToUpper()) select x;
                query = query.Union(quaryByJobTitle);
            }

            if (SearchByDepartment)
            {
                var quaryByDepartment = from x in Contacts.Collection where x.BelongingDepartmentsAsString.ToUpper().Contains(word.ToUpper()) select x;
                query = query.Union(quaryByDepartment);
            }

            if (SearchByMetadata)
            {
                var quaryByMetadata = from x in Contacts.Collection where x.MetaData.ToUpper().Contains(word.ToUpper()) select x;
                query = query.Union(quaryByMetadata);
            }

            return query;
        }

        /// <summary>
        /// Rebuilds and shows the filtered groups from the current settings, replacing any search
        /// result in ItemsSource.
        /// </summary>
        public void Refresh()
        {
            this.ItemsSource = FilteredContactsGroups = GetFilteredContactsGroups();
        }


        #region general improvement

        /// <summary>
        /// Serialises the FakeIDs of contacts currently flagged hidden as a JSON string array, the
        /// shape GetInvisibleContactsIdAsList parses from Settings.InvisibleContactsIdString.
        /// </summary>
        public string GetInvisibleContactsIdAsString()
        {
            var invisibleContactsID = Contacts.Collection.Where(x => x.IsVisible == false).Select(x => x.FakeID).ToList();
            return JsonConvert.SerializeObject(invisibleContactsID);
        }

        public List<string> GetInvisibleContactsIdAsList()
        {
            // A JSON null deserialises to null and is turned into an empty list, so callers can
            // iterate it without checks.
            var savedIDlist = JsonConvert.DeserializeObject<List<string>>(Settings.InvisibleContactsIdString);
            if (savedIDlist == null)
            {
                return new List<string>() { };
            }

            return savedIDlist;
        }

        /// <summary>
        /// Reads the hidden marks from ContactsGroups, keyed by department name, and serialises
        /// them in the same way as the contact list.
        /// </summary>
        public string GetInvisibleGroupsIdAsString()
        {
            var invisibleGroupsId = ContactsGroups.Where(x => x.IsVisible == false).Select(x => x.Key).ToList();
            return JsonConvert.SerializeObject(invisibleGroupsId);
        }
        public List<string> GetInvisibleGroupsIdAsList()
        {
            var savedIDlist = JsonConvert.DeserializeObject<List<string>>(Settings.InvisibleGroupsIdString);
            if (savedIDlist == null)
            {
                return new List<string>() { };
            }

            return savedIDlist;
        }

        /// <summary>
        /// The IDs are sorted here and in GetFavoriteContactsIdAsList, so both give the same order
        /// for the same set of favourites.
        /// </summary>
        public string GetFavoriteContactsIdAsString()
        {
            var favoriteContactsId = Contacts.Collection.Where(x => x.IsFavorite == true).Select(x => x.FakeID).OrderBy(x => x).ToList();

            return JsonConvert.SerializeObject(favoriteContactsId);
        }

        public List<string> GetFavoriteContactsIdAsList()
        {
            var savedIDlist = JsonConvert.DeserializeObject<List<string>>(Settings.FavoriteContactsIdString);
            if (savedIDlist == null)
            {
                return new List<string>() { };
            }

            return savedIDlist.OrderBy(x => x).ToList();
        }

        #endregion

        /// <summary>
        /// Resets each entry of Contacts.Mivonixems.CleanedMivonixems by clearing
        /// PreviousAsteriskEvent and restoring its default state.
        /// </summary>
        public void Clear()
        {
            foreach (var mivonixem in Contacts.Mivonixems.CleanedMivonixems)
            {
                mivonixem.PreviousAsteriskEvent = null;
                mivonixem.ResetDefautlState();
            }
        }


        /// <summary>
        /// Null contacts and contacts without a calendar timer are skipped.
        /// </summary>
        public void StopCalendarsTimerTick() => Contacts.Collection.ForEach(x => x?.CalendarTimer?.Stop());

        public void Dispose()
        {
            Contacts?.Dispose();
            ContactsGroups?.Clear();
            // FilteredContactsGroups is the same list that ItemsSource was given at load or
            // Refresh, so clearing it also empties ItemsSource whenever it still holds that list.
            FilteredContactsGroups?.Clear();
        }


    }
}
