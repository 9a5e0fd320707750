/*
 * A List<T> that raises ListChanged when items are added, removed or cleared through its own Add,
 * Remove, RemoveAt and Clear.
 */
using System.Collections.Generic;

namespace WELVANOR.Helpers
{
    public class ObservableList<T> : List<T>
    {
        public delegate void ObservableListEventHandler(ObservableList<T> sender, ObservableListChangedEventArgs<T> e);

        public event ObservableListEventHandler ListChanged;

        public ObservableList()
        {

        }

        public ObservableList(IEnumerable<T> enumerable)
        {
            base.AddRange(enumerable);
        }

        /// <summary>
        /// These methods hide rather than override the List&lt;T&gt; members. Calls made through a
        /// List&lt;T&gt;, IList&lt;T&gt; or ICollection&lt;T&gt; reference raise no event, and
        /// neither do AddRange, Insert or the indexer.
        /// </summary>
        new public void Add(T item)
        {
            base.Add(item);
            ListChanged?.Invoke(this, new ObservableListChangedEventArgs<T>(ObservableListChangedAction.Add, item));
        }

        new public void Remove(T item)
        {
            // The event fires before removal, while the item is still in the list, and it fires
            // even when item is not present.
            ListChanged?.Invoke(this, new ObservableListChangedEventArgs<T>(ObservableListChangedAction.Remove, item));
            base.Remove(item);
        }

        new public void RemoveAt(int index)
        {
            // Goes through Remove, so listeners get one Remove event for the item read at that
            // index.
            Remove(this[index]);
        }

        new public void Clear()
        {
            base.Clear();
            ListChanged?.Invoke(this, new ObservableListChangedEventArgs<T>(ObservableListChangedAction.Clear));
        }
    }
}
