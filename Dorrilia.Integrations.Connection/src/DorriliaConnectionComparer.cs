/*
 * Treats two connections as equal when both their SheetId and ID match, so hash-based collections
 * can deduplicate them.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Dorrilia.Integrations.Connection
{
    public class DorriliaConnectionComparer : IEqualityComparer<DorriliaConnection>
    {
        [ExcludeFromCodeCoverage]
        public bool Equals(DorriliaConnection x, DorriliaConnection y) {
            // Two nulls count as equal, and a null never equals a non-null.
            if (x == null || y == null) return x == null && y == null;
            return x.SheetId.Equals(y.SheetId) && x.ID.Equals(y.ID);
        }

        [ExcludeFromCodeCoverage]
        public int GetHashCode(DorriliaConnection obj) {
            return (obj.SheetId, obj.ID).GetHashCode();
        }
    }
}
