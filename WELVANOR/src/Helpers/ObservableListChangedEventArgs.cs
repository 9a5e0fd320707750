/*
 * Carries the kind of change and the affected item for ObservableList's ListChanged event; both
 * are fixed at construction.
 */
using System;

namespace WELVANOR.Helpers
{
    public class ObservableListChangedEventArgs<T> : EventArgs
    {
        public ObservableListChangedEventArgs(ObservableListChangedAction action, T changedItem)
        {
            Action = action;
            ChangedItem = changedItem;
        }

        /// <summary>
        /// Used for Clear, where ChangedItem stays default(T).
        /// </summary>
        public ObservableListChangedEventArgs(ObservableListChangedAction action)
        {
            Action = action;
        }

        public ObservableListChangedAction Action { get; }
        public T ChangedItem { get; }
    }
}
