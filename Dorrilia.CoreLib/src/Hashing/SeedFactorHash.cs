using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorrilia.CoreLib.Hashing
{
    /// <summary>
    /// Hash of a set of items: hash = hash * factor + item hash, starting from seed. With
    /// ignoreOrder the items are combined in hash order and compared as a multiset, so {1,2}
    /// equals {2,1}. Set keeps the items in the order given.
    /// </summary>
    public class SeedFactorHash<T> : IHashCombiner<T>
    {
        private readonly T[] set;
        private readonly bool ignoreOrder;
        private readonly int hashCode;

        public SeedFactorHash(IEnumerable<T> set, bool ignoreOrder = false, int seed = 1009, int factor = 7919)
        {
            if (set == null) throw new ArgumentNullException(nameof(set));

            this.set = set.ToArray();
            this.ignoreOrder = ignoreOrder;

            var hashes = this.set.Select(item => item?.GetHashCode() ?? 0);
            if (ignoreOrder)
                hashes = hashes.OrderBy(x => x);

            var hash = seed;
            foreach (var itemHash in hashes)
                hash = unchecked(hash * factor + itemHash);
            hashCode = hash;
        }

        public IEnumerable<T> Set => set;

        public bool Equals(IHashCombiner<T> other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;
            if (other.GetHashCode() != hashCode) return false;

            var otherSet = other.Set.ToArray();
            if (!ignoreOrder && !(other is SeedFactorHash<T> hash && hash.ignoreOrder))
                return set.SequenceEqual(otherSet);

            return set.Length == otherSet.Length
                && set.GroupBy(x => x).All(group => otherSet.Count(x => EqualityComparer<T>.Default.Equals(x, group.Key)) == group.Count());
        }

        public override bool Equals(object obj) => Equals(obj as IHashCombiner<T>);

        public override int GetHashCode() => hashCode;

        public override string ToString() => string.Join(",", set);
    }
}
