/*
 * Wraps an import item's dimension members so two wrappers are equal when they hold the same
 * member Ids in any order, letting them serve as set or dictionary keys. The hash and an Id-sorted
 * copy are built once in the constructor, while enumeration yields members in their given order.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Quatavio.Service.Client.BModel;

namespace Dorrilia.Addins.Excel.Import.Utils
{
    /// <summary>
    /// Holder class for values of an item on an import list.
    /// </summary>
    public class MemberHashedValuesEnumerable : IEnumerable<DimensionMember>
    {
        public List<DimensionMember> Members { get; }
        private int Hash { get; }
        private List<DimensionMember> SortedMembers { get; }

        public int RowIndex { get; set; }

        public MemberHashedValuesEnumerable(List<DimensionMember> members)
        {
            Members = members;
            // Both values are fixed here, so later changes to the passed list show in Members but
            // not in Hash or SortedMembers.
            Hash = ComputeHash(members);
            SortedMembers = members.OrderBy(x => x.Id).ToList();
        }

        public MemberHashedValuesEnumerable(IEnumerable<DimensionMember> members) : this(members.ToList())
        {
        }

        private int ComputeHash(IEnumerable<DimensionMember> members)
        {
            // Ids are joined with no separator, so different Id sets can share a hash; Equals
            // still tells them apart.
            return string.Join(string.Empty, members.OrderBy(x => x.Id).Select(x => x.Id)).GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as MemberHashedValuesEnumerable);
        }

        public bool Equals(MemberHashedValuesEnumerable other)
        {
            // The hash check rejects most mismatches before the full comparison of sorted Ids,
            // which also counts duplicates.
            return other != null && Hash == other.Hash
                && SortedMembers.Select(x => x.Id).SequenceEqual(other.SortedMembers.Select(x => x.Id));
        }

        public override int GetHashCode()
        {
            return Hash;
        }

        public IEnumerator<DimensionMember> GetEnumerator()
        {
            return Members.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
