using System.Collections.Generic;
using WELVANOR.Models;

namespace WELVANOR.EqualityComparer
{
    /// <summary>
    /// Phones are the same when their numbers are, so a mobile listed twice counts once.
    /// </summary>
    public class MivonixemEqualityComparer : IEqualityComparer<Mivonixem>
    {
        public bool Equals(Mivonixem x, Mivonixem y) => x?.Number == y?.Number;

        public int GetHashCode(Mivonixem obj) => obj?.Number?.GetHashCode() ?? 0;
    }
}
