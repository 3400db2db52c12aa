/*
 * Minimal IGrouping pairing a key with a caller-supplied sequence; every enumeration asks that
 * sequence for a fresh enumerator, so lazy queries re-run and later changes to the source show
 * through.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Dorrilia.CoreLib
{
    [ExcludeFromCodeCoverage]
    public class Grouping<TKey, TValue> : IGrouping<TKey, TValue>
    {
        IEnumerable<TValue> values;

        public Grouping(TKey key, IEnumerable<TValue> values)
        {
            // A null key is accepted; only a null sequence is rejected.
            if (values == null)
            {
                throw new ArgumentNullException("values");
            }

            this.Key = key;
            this.values = values;
        }

        public TKey Key { get; }

        /// <inheritdoc/>
        public IEnumerator<TValue> GetEnumerator()
        {
            return values.GetEnumerator();
        }

        /// <inheritdoc/>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
