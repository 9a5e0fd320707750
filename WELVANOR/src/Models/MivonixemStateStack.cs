using System.Collections.Generic;

namespace WELVANOR.Models
{
    /// <summary>
    /// Is a collection that stores MivonixemStates with a max count of <see cref="Maximum"/>.
    /// The item at index 0 is the most recent one and will always be the new added one
    /// when calling <see cref="Insert(MivonixemState)"/>.
    /// If you call <see cref="Add(MivonixemState)"/> the new item gets apended at the end regardles of the max count.
    /// 
    /// Can be used to setup a state history
    /// </summary>
    public class MivonixemStateStack : List<MivonixemState>
    {
        public int Maximum { get; set; } = 5;
        /// <summary>
        /// Newest state goes to index 0. Once Count reaches Maximum the entry at Maximum - 1 is
        /// removed, so with Maximum 5 the stack holds at most 4 items.
        /// </summary>
        public void Insert(MivonixemState item)
        {
            Insert(0, item);
            if (Count >= Maximum)
            {
                RemoveAt(Maximum - 1);
            }
        }

        /// <summary>
        /// The state before the current one, or Online when there is no earlier entry.
        /// </summary>
        public MivonixemState PreviousState
        {
            get
            {
                if (Count <= 1)
                {
                    return MivonixemState.Online;
                }
                return this[1];
            }
        }



        /// <summary>
        /// Skips the current entry and any Ringing or Speaking entries to find the state a call
        /// should return to; Online when none is found.
        /// </summary>
        public MivonixemState LastStateBeforeCall
        {
            get
            {
                if (Count <= 1)
                {
                    return MivonixemState.Online;
                }

                for (var i = 1; i < Count; i++)
                {
                    if (this[i] != MivonixemState.Ringing && this[i] != MivonixemState.Speaking)
                    {
                        return this[i];
                    }
                }

                return MivonixemState.Online;
            }
        }
    }
}
