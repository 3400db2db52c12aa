/*
 * Compares items by a key that the selector computes from each item, so hashed collections treat
 * items with equal keys as duplicates.
 */
using System;
using System.Collections.Generic;

namespace Dorrilia.CoreLib.Collections.Generic
{
    public class DelegateComparer<T, TIdentity> : IEqualityComparer<T>
    {
        private readonly Func<T, TIdentity> identitySelector;

        public DelegateComparer(Func<T, TIdentity> identitySelector)
        {
            this.identitySelector = identitySelector;
        }

        public bool Equals(T x, T y)
        {
            return Equals(identitySelector.Invoke(x), identitySelector.Invoke(y));
        }

        /// <summary>
        /// A null key hashes to 0, which matches Equals counting two null keys as equal.
        /// </summary>
        public int GetHashCode(T obj) => identitySelector.Invoke(obj)?.GetHashCode() ?? 0;
    }
}
