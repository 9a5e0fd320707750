/*
 * Lets the user choose which contacts are shown. It copies the contacts of the ContactsViewModel
 * into a list, hidden ones first and then by name, and filters that list as the search text
 * changes. A tap flips a contact's IsVisible; on back, the hidden contact ids are stored in
 * Settings and the contacts view model is refreshed. Search ignores case for name and department
 * text and leaves extension, mobile and e-mail matching to the Contact methods.
 */
using WELVANOR.Helpers;
using WELVANOR.Models;
using WELVANOR.Views;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace WELVANOR.ViewModels
{
    internal class ContactsVisibilityViewModel : BaseViewModel
    {
        #region -- Initialize --
        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        public ContactsVisibilityViewModel()
        {
            ContactsViewModel contactsVM = RA.L.ContactsViewModel;

            // Init source.
            ItemsSource = Collection = contactsVM.Contacts.Collection.OrderBy(x => x.IsVisible).ThenBy(x => x.Name).ToList();

            // Init search command.
            SearchTextChangedCommand = new Command<Xamarin.Forms.TextChangedEventArgs>((e) =>
            {
                // Exit if text for search is empty.
                string text = e.NewTextValue;
                if (string.IsNullOrWhiteSpace(text))
                {
                    // Whitespace-only text counts as empty and restores the full list.
                    ItemsSource = Collection;
                    return;
                }

                // Exit if text is not changed.
                if (e.OldTextValue == text)
                    return;

                // Search item.
                ItemsSource = Collection
                    .Where(x =>
                    x.Name.ToUpper().Contains(text.ToUpper()) ||
                    x.BelongingDepartmentsAsString.ToUpper().Contains(text.ToUpper()) ||
                    x.ContainsExtension(text) ||
                    x.ContainsMobileNumber(text) ||
                    x.ContainsEmail(text)
                    );
            });

            // Init carousel item selected command
            ItemSelectedCommand = new Command((object sender) =>
            {
                // Update visibility of item.
                Xamarin.Forms.ListView listView = sender as Xamarin.Forms.ListView;

                // After a tap flips visibility, the selection is cleared so the same row can be
                // tapped again to flip it back.
                Contact selectedItem = listView.SelectedItem as Contact;
                if (selectedItem != null)
                    selectedItem.IsVisible = !selectedItem.IsVisible;

                // Deselect item.
                listView.SelectedItem = null;
            });

            // Init back command.
            BackCommand = new Command(() =>
            {
                // Settings gets the new hidden ids only here, when back is invoked; toggles live
                // only on the Contact objects until then.
                Settings.InvisibleContactsIdString = contactsVM.GetInvisibleContactsIdAsString();
                contactsVM.Refresh();
            });
        }
        #endregion -- Initialize --

        #region -- Public properties --
        public List<Contact> Collection { get; set; }
        public ICommand SearchTextChangedCommand { get; set; }
        public ICommand ItemSelectedCommand { get; set; }
        public ICommand BackCommand { get; set; }

        /// <summary>
        /// Bound list: either the full Collection or a lazily evaluated filter over it.
        /// </summary>
        public IEnumerable ItemsSource
        {
            get => itemssource;
            set => SetProperty(ref itemssource, value);
        }
        private IEnumerable itemssource;
        #endregion -- Public properties --
    }
}
