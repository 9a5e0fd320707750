/*
 * Gives subclasses change notification and a one-way data-loaded flag. Setters go through
 * SetProperty, which writes the field and raises PropertyChanged only on a real change.
 * RaiseDataLoadCompleted sets IsDataLoadCompleted before it fires DataLoadCompleted.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace WELVANOR.Base
{
    /// <summary>
    /// Property change notification and the data-loaded signal shared by models, view models and
    /// services.
    /// </summary>
    public class BaseNotifier : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler DataLoadCompleted;

        bool isdataloadcompleted;
        /// <summary>
        /// Kept out of Newtonsoft JSON, so the flag is neither saved nor read with the object's
        /// data.
        /// </summary>
        [JsonIgnore]
        public bool IsDataLoadCompleted { get => isdataloadcompleted; set => SetProperty(ref isdataloadcompleted, value); }

        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // Equal values leave the field alone, return false and raise nothing.
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;

            field = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        public void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public void RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            // The lambda's body must be a member access such as () => Name; any other body throws
            // InvalidCastException here.
            RaisePropertyChanged(((MemberExpression)property.Body).Member.Name);
        }

        public void RaiseDataLoadCompleted() => RaiseDataLoadCompleted(this, EventArgs.Empty);

        public void RaiseDataLoadCompleted(object sender, EventArgs e)
        {
            // Set before the event fires, so handlers read true; only the first call raises
            // PropertyChanged, since later calls set an equal value.
            IsDataLoadCompleted = true;
            DataLoadCompleted?.Invoke(sender, e);
        }
    }
}
