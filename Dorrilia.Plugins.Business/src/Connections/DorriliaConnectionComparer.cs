/*
 * Compares DorriliaConnection objects by ID alone, so hash-based collections treat two instances
 * with the same ID as one; two nulls are equal, one null is unequal.
 */
using System.Collections.Generic;

namespace Dorrilia.Plugins.Business.Connections
{
    public class DorriliaConnectionComparer : IEqualityComparer<DorriliaConnection>
    {
        public bool Equals(DorriliaConnection x, DorriliaConnection y)
        {
            if (x == null || y == null)
            {
                return x == null && y == null;
            }
            else
            {
                return x.ID.Equals(y.ID);
            }
        }

        public int GetHashCode(DorriliaConnection obj)
        {
            return obj.ID.GetHashCode();
        }

    }
}
