/*
 * An ObservableCollection whose AddRange replaces the current contents with the given items. It
 * then raises Count, indexer and Reset notifications, so bound lists re-read the whole collection.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace WELVANOR.Helpers
{
    public class RangeObservableCollection<T> : ObservableCollection<T>
    {
        public RangeObservableCollection() : base()
        {
        }

        public RangeObservableCollection(IEnumerable<T> collection) : base(collection)
        {
        }

        public RangeObservableCollection(List<T> list) : base(list)
        {
        }

        public void AddRange(IEnumerable<T> collection)
        {
            // A sequence that isn't already a list is copied first, so it is enumerated once,
            // before any item is cleared. A null argument throws here and leaves the items intact.
            var _collection = collection as System.Collections.Generic.IList<T> ?? new List<T>(collection);

            // Refuses to change the list from inside a change handler when more than one handler
            // is attached.
            this.CheckReentrancy();

            //  We can't call any callbacks so clear items
            ClearItems();

            foreach (var item in _collection)
            {
                // Inserting at the end each time keeps the items in their given order.
                InsertItem(Count, item);
            }

            this.OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs(nameof(Count)));
            this.OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("Item[]"));
            this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
