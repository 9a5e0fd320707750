/*
 * Lists every contact from RA.L.ContactsViewModel, wrapped in FavoriteContact so each row can
 * carry its own background color, and lets the user filter the list by text and toggle IsFavorite
 * by tapping a row. Collection is the full wrapped list, built once in the constructor.
 * ItemsSource is either that list or a filtered query over it. BackCommand saves the favourite ids
 * to Settings through the contacts view model and then asks it to refresh. The background and
 * separator colors depend on Settings.IsFavoriteContactsEnabled and are recomputed whenever
 * IsFavoriteEnabled is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using WELVANOR.Base;
using WELVANOR.Helpers;
using WELVANOR.Models;
using WELVANOR.Resx;
using Xamarin.Forms;

namespace WELVANOR.ViewModels
{
    public class FavoriteContactsViewModel: BaseViewModel
    {
        /// <summary>
        /// Wraps one Contact with a notifying BackgroundColor, which
        /// FavoriteContactsViewModel.BackgroundColor pushes to every item.
        /// </summary>
        public class FavoriteContact : BaseNotifier
        {
            Color _backgroundColor;
            public FavoriteContact(Contact con)
            {
                this.Contact = con;
            }       
            public Contact Contact { get; set; }
            public Color BackgroundColor
            {
                get
                {
                    return _backgroundColor;
                }
                set
                {
                    SetProperty(ref _backgroundColor, value);
                }
            }
        }


        Color _backgroundColor, _separatorColor;
        System.Collections.IEnumerable _itemssource;
        object _selectedItem;
        public FavoriteContactsViewModel()
        {
            // The second OrderBy re-sorts the whole sequence and keeps ties in name order. Because
            // false sorts before true, favourites come first, each group alphabetical: Bob(fav),
            // Ann, Cid(fav) becomes Bob, Cid, Ann. ToList fixes that order, so toggling favourites
            // later does not reorder the rows.
            ItemsSource = this.Collection = RA.L.ContactsViewModel.Contacts.Collection.OrderBy(x => x.Name).OrderBy(x=> !x.IsFavorite).Select(a=> new FavoriteContact(a)).ToList();
            // Set after Collection is assigned, so the BackgroundColor setter's ForEach reaches
            // every item.
            BackgroundColor = GetBackGroundColor;
            SeparatorColor = GetSeparatorColor;
            this.BackCommand = new Command(() =>
            {
                // The favourite ids are stored before Refresh, so the refreshed contacts view
                // works from the saved state.
                Settings.FavoriteContactsIdString = RA.L.ContactsViewModel.GetFavoriteContactsIdAsString();
                RA.L.ContactsViewModel.Refresh();

            });
            SearchCommand = new Command<TextChangedEventArgs>(e =>
            {
                var text = e.NewTextValue;
                // Blank or whitespace text restores the full list. Text identical to the previous
                // value returns early without filtering again.
                if (string.IsNullOrWhiteSpace(text))
                {
                    ItemsSource = Collection;
                }
                else if (e.OldTextValue == text)
                {
                    return;
                }
                else
                {
                    // A lazy Where that runs when the view enumerates it. Name and department
                    // matching is case-insensitive through ToUpper, while the raw text goes to the
                    // extension, mobile and email checks.
                    ItemsSource = Collection.Where(x => x.Contact.Name.ToUpper().Contains(text.ToUpper()) || x.Contact.BelongingDepartmentsAsString.ToUpper().Contains(text.ToUpper()) || x.Contact.ContainsExtension(text) || x.Contact.ContainsMobileNumber(text) || x.Contact.ContainsEmail(text));

                }
            });
            ItemSelectedCommand = new Command<FavoriteContact>((favCon) =>
            {
                // A null item or a null contact is skipped. The selection is cleared after every
                // tap.
                if (favCon?.Contact != null)
                {
                    favCon.Contact.IsFavorite = !favCon.Contact.IsFavorite;
                }
                SelectedItem = null;
            });
        }
      
     
        public List<FavoriteContact> Collection { get; set; }

        public ICommand BackCommand { get; set; }
        public ICommand SearchCommand { get; set; }
        public ICommand ItemSelectedCommand { get; set; }

        /// <summary>
        /// Static and computed on each read, so the result follows the current Settings flag.
        /// </summary>
        public static Color GetBackGroundColor => Settings.IsFavoriteContactsEnabled ? RA.C.BackgroundColor : RA.C.TernaryTextColor;
        public static Color GetSeparatorColor => Settings.IsFavoriteContactsEnabled ? RA.C.SeparatorColor : RA.C.TernaryTextColor;

        public bool IsFavoriteEnabled
        {
            get
            {
                return Settings.IsFavoriteContactsEnabled;
            }
            set
            {
                // The value lives in Settings, so the setter stores it, recomputes both colors and
                // raises the change notification itself.
                Settings.IsFavoriteContactsEnabled = value;
                BackgroundColor = GetBackGroundColor;
                SeparatorColor = GetSeparatorColor;
                RaisePropertyChanged(nameof(IsFavoriteEnabled));
            }
        }
        
        public System.Collections.IEnumerable ItemsSource
        {
            get
            {
                return _itemssource;
            }
            set
            {
                SetProperty(ref _itemssource, value);
            }
        }        

        public object SelectedItem
        {
            get
            {
                return _selectedItem;
            }
            set
            {
                SetProperty(ref _selectedItem, value);
            }
        }

        public Color BackgroundColor
        {
            get
            {
                return _backgroundColor;
            }
            set
            {
                SetProperty(ref _backgroundColor, value);
                // Gives every row the same color as the list. Skipped when Collection is null.
                Collection?.ForEach(x=> x.BackgroundColor = value);
            }
        }
        public Color SeparatorColor
        {
            get
            {
                return _separatorColor;
            }
            set
            {
                SetProperty(ref _separatorColor, value);
            }
        }
    }
}
