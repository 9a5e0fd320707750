using WELVANOR.Base;
using WELVANOR.Helpers;
using WELVANOR.Models;
using WELVANOR.Views;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace WELVANOR.ViewModels
{
    /// <summary>
    /// Lets the user toggle which contact groups are shown, through wrapper Group items over the
    /// real groupings.
    /// </summary>
    public class GroupsVisibilityViewModel : BaseViewModel
    {
        #region -- Initialize --
        /// <summary>
        /// Initializes a new instance of the <see cref="GroupsVisibilityViewModel"/> class.
        /// </summary>
        public GroupsVisibilityViewModel()
        {
            // Init variables.
            ContactsViewModel contactsVM = RA.L.ContactsViewModel;
            // Wrappers are built once here; later visibility changes go through them to the
            // groupings.
            Collection = new List<Group>();

            // Init source.
            foreach (Grouping<string, DContact> group in contactsVM.ContactsGroups.OrderBy(x => x.IsVisible).ThenBy(x => x.Key))
                Collection.Add(new Group(group, group.Key, group.IsVisible));

            // Hidden groups come first because false sorts before true, then by group key.
            ItemsSource = Collection;

            // Init search command.
            SearchTextChangedCommand = new Command<Xamarin.Forms.TextChangedEventArgs>((e) =>
            {
                // Exit if text for search is empty.
                string text = e.NewTextValue;
                // An empty box restores the full list.
                if (string.IsNullOrWhiteSpace(text))
                {
                    ItemsSource = Collection;
                    return;
                }

                // Exit if text is not changed.
                if (e.OldTextValue == text)
                    return;

                // Search item.
                ItemsSource = Collection.Where(x => x.Key.ToUpper().Contains(text.ToUpper()));
            });

            // Init carousel item selected command
            ItemSelectedCommand = new Command((object sender) =>
            {
                // Update visibility of item.
                Xamarin.Forms.ListView listView = sender as Xamarin.Forms.ListView;

                // Toggling the wrapper also writes the value to the underlying grouping via
                // IsVisible's setter.
                Group selectedItem = listView.SelectedItem as Group;
                if (selectedItem != null)
                    selectedItem.IsVisible = !selectedItem.IsVisible;

                // Deselect item.
                listView.SelectedItem = null;
            });

            // Init back command.
            BackCommand = new Command(() =>
            {
                // Saved before Refresh so the contacts screen rebuilds groups from the new hidden
                // set.
                Settings.InvisibleGroupsIdString = contactsVM.GetInvisibleGroupsIdAsString();
                contactsVM.Refresh();
            });
        }
        #endregion -- Initialize --

        #region -- Public properties --
        public List<Group> Collection { get; set; }
        public ICommand SearchTextChangedCommand { get; set; }
        public ICommand ItemSelectedCommand { get; set; }
        public ICommand BackCommand { get; set; }

        public IEnumerable ItemsSource
        {
            get => itemssource;
            set => SetProperty(ref itemssource, value);
        }
        private IEnumerable itemssource;

        /// <summary>
        /// Bindable wrapper for a grouping, keeping its own IsVisible in step with the grouping's.
        /// </summary>
        public class Group : BaseNotifier
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="Group"/> class.
            /// </summary>
            /// <param name="group">The group.</param>
            /// <param name="key">The key.</param>
            /// <param name="isvisible">if set to <c>true</c> [isvisible].</param>
            public Group(Grouping<string, DContact> group, string key, bool isvisible)
            {
                GroupReference = group;
                this.key = key;
                this.isvisible = isvisible;
            }

            /// <summary>
            /// Gets or sets the group reference.
            /// </summary>
            public Grouping<string, DContact> GroupReference { get; set; }

            /// <summary>
            /// Gets or sets the key.
            /// </summary>
            public string Key
            {
                get => key;
                set => SetProperty(ref key, value);
            }
            private string key;

            /// <summary>
            /// Gets or sets a value indicating whether this <see cref="Group"/> is isvisible.
            /// </summary>
            public bool IsVisible
            {
                get => isvisible;
                set
                {
                    SetProperty(ref isvisible, value);
                    // Both copies are set together so the list row and the grouping never
                    // disagree.
                    GroupReference.IsVisible = value;
                }
            }
            private bool isvisible;
        }
        #endregion -- Public properties --
    }
}
