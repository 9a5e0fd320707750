using System.Collections.Specialized;
using WELVANOR.Helpers;
using Xamarin.Forms;

namespace WELVANOR.ExtendedControls
{
    /// <summary>
    /// Builds one row per item of ItemsSource, and builds them again when an observable source
    /// changes.
    /// </summary>
    public partial class ExtendedItemsView<T>
    {
        static void ItemsSourcePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (ExtendedItemsView<T>)bindable;
            if (oldValue is ObservableList<T> oldList)
                oldList.ListChanged -= view.OnListChanged;
            if (oldValue is INotifyCollectionChanged oldCollection)
                oldCollection.CollectionChanged -= view.OnCollectionChanged;
            if (newValue is ObservableList<T> newList)
                newList.ListChanged += view.OnListChanged;
            if (newValue is INotifyCollectionChanged newCollection)
                newCollection.CollectionChanged += view.OnCollectionChanged;
            view.BuildRows();
        }

        // The list raises Remove before the item leaves it, so the rows are built after the change.
        void OnListChanged(ObservableList<T> sender, ObservableListChangedEventArgs<T> e) => Device.BeginInvokeOnMainThread(BuildRows);

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => Device.BeginInvokeOnMainThread(BuildRows);

        void BuildRows()
        {
            Children.Clear();
            if (ItemsSource == null)
                return;
            foreach (var item in ItemsSource)
            {
                var view = BindToView(item);
                Children.Add(view);
                ItemCreated?.Invoke(this, new ItemsViewItemAddedEventArgs(view, item));
            }
        }
    }
}
