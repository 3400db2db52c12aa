/*
 * Compares long[] id arrays by content so they can key sets and dictionaries. Two arrays are equal
 * when both are null or hold the same elements in order. The hash folds each element in, in order,
 * from a seed of 17.
 */
using System.Collections.Generic;
using System.Linq;

namespace Dorrilia.Office.AddIn.Classes
{
    /// <summary>
    /// Compares id arrays element by element, in order.
    /// </summary>
    public class LongArrayComparer : IEqualityComparer<long[]>
    {
        public bool Equals(long[] x, long[] y)
        {
            if (ReferenceEquals(x, y)) return true;
            if (x == null || y == null) return false;
            return x.SequenceEqual(y);
        }

        public int GetHashCode(long[] obj)
        {
            return obj == null ? 0 : obj.Aggregate(17, (hash, id) => hash * 31 + id.GetHashCode());
        }
    }
}
