/*
 * Lets the user choose which queues are shown. It lists the queues of the QueuesViewModel, hidden
 * ones first and then by name, and filters them by title as the search text changes. A tap flips a
 * queue's IsVisible; on back, the hidden extensions are written to Settings and the queues view
 * model's Refresh reads them back.
 */
using WELVANOR.Models;
using System.Collections;
using Queue = WELVANOR.Models.Queue;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace WELVANOR.ViewModels
{
    internal class QueuesVisibilityViewModel : BaseViewModel
    {
        #region -- Initialize --
        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        public QueuesVisibilityViewModel()
        {
            // OrderBy on IsVisible puts hidden queues first. Collection holds the same Queue
            // objects as the queues view model, so toggles here change them directly.
            QueuesViewModel queuesVM = RA.L.QueuesViewModel;

            // Init source.
            ItemsSource = Collection = queuesVM.Collection.OrderBy(x => x.IsVisible).ThenBy(x => x.Name).ToList();

            // Init search command.
            SearchTextChangedCommand = new Command<TextChangedEventArgs>((e) =>
            {
                // Exit if text for search is empty.
                string text = e.NewTextValue;
                // Blank text restores the full list. Otherwise Title is matched ignoring case, so
                // "sup" finds "Support".
                if (string.IsNullOrWhiteSpace(text))
                {
                    ItemsSource = Collection;
                    return;
                }

                // Exit if text is not changed.
                if (e.OldTextValue == text)
                    return;

                // Search item.
                ItemsSource = Collection
                    .Where(x => x.Title.ToUpper().Contains(text.ToUpper()));
            });

            // Init carousel item selected command
            ItemSelectedCommand = new Command((object sender) =>
            {
                // Update visibility of item.
                ListView listView = sender as ListView;

                // After a tap flips visibility, the selection is cleared so tapping the same row
                // again flips it back.
                Queue selectedItem = listView.SelectedItem as Queue;
                if (selectedItem != null)
                    selectedItem.IsVisible = !selectedItem.IsVisible;

                // Deselect item.
                listView.SelectedItem = null;
            });

            // Init back command.
            BackCommand = new Command(() =>
            {
                // The ids must be stored before Refresh, which reads the hidden ids from Settings
                // to rebuild FilteredCollection.
                Helpers.Settings.InvisibleQueuesIdString = queuesVM.GetInvisibleQueuesIdAsString();
                queuesVM.Refresh();
            });
        }
        #endregion -- Initialize --

        #region -- Public properties --
        public List<Queue> Collection { get; set; }
        public ICommand SearchTextChangedCommand { get; set; }
        public ICommand ItemSelectedCommand { get; set; }
        public ICommand BackCommand { get; set; }

        public IEnumerable ItemsSource
        {
            get => itemssource;
            set => SetProperty(ref itemssource, value);
        }
        private IEnumerable itemssource;
        #endregion -- Public properties --
    }
}
