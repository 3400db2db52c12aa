/*
 * Equality comparers: members and dimensions match by Id alone, and raw dimension ids also match
 * across old-style and new-style time ids, as SynchronizeActions decides.
 */
using System;
using System.Collections.Generic;

using Quatavio.Service.Client.BModel;

using Dorrilia.Addins.Excel.Import.Actions;

namespace Dorrilia.Addins.Excel.Connection.Wizard
{
    internal class MemberComparer : IEqualityComparer<DimensionMember>
    {
        /// <summary>
        /// Only Id is compared, so other fields may differ, and a null argument throws on the Id
        /// access.
        /// </summary>
        public bool Equals(DimensionMember x, DimensionMember y)
        {
            return x.Id.Equals(y.Id);
        }

        public int GetHashCode(DimensionMember obj)
        {
            return obj.Id.GetHashCode();
        }
    }

    internal class DimensionComparer : IEqualityComparer<Dimension>
    {
        public bool Equals(Dimension x, Dimension y)
        {
            return x.Id.Equals(y.Id);
        }

        public int GetHashCode(Dimension obj)
        {
            return obj.Id.GetHashCode();
        }
    }

    internal class DimensionsIdComparerOldNewTime : IEqualityComparer<long>
    {
        public bool Equals(long x, long y)
        {
            // Unequal ids still match when one is an old time id and the other is new, or when
            // both are new ids; two different old ids do not match.
            if (x != y)
            {
                if (!(SynchronizeActions.IsDimensionUsingOldTimeId(x) && SynchronizeActions.IsDimensionUsingNewTimeId(y))
                    && !(SynchronizeActions.IsDimensionUsingOldTimeId(y) && SynchronizeActions.IsDimensionUsingNewTimeId(x))
                    && !(SynchronizeActions.IsDimensionUsingNewTimeId(x) && SynchronizeActions.IsDimensionUsingNewTimeId(y)))
                    return false;
            }
            return true;
        }

        public int GetHashCode(long obj)
        {
            // Every old or new time id hashes to 1, so ids that Equals may treat as matching fall
            // into the same bucket.
            if (SynchronizeActions.IsDimensionUsingOldTimeId(obj) || SynchronizeActions.IsDimensionUsingNewTimeId(obj))
                return 1;
            return obj.GetHashCode();
        }
    }
}
