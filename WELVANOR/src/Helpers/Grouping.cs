/*
 * A list of items tagged with a group key, usable as a grouped data source, with a visibility flag
 * that notifies property-change listeners when it is set.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace WELVANOR.Helpers
{
    public class Grouping<K, T> : List<T>, INotifyPropertyChanged
    {
        public K Key { get; private set; }
        public string ShortKey { get; private set; }

        private bool isvisible = true;
        public Grouping(K key, IEnumerable<T> items)
        {
            Key = key;
            // Requires a non-null key whose string form is not empty; e.g. key "Bravo" gives
            // ShortKey "B".
            this.ShortKey = key.ToString().Substring(0,1);
            foreach (var item in items)
                this.Add(item);
        }

        public bool IsVisible
        {
            get
            {
                return this.isvisible;
            }
            // Raises PropertyChanged on every set, even when the value is unchanged.
            set
            {
                this.isvisible = value;
                RaisePropertyChanged("IsVisible");
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
