/*
 * Sequence helpers. Partition cuts a sequence into fixed-size chunks, the split methods cut it
 * into runs wherever a predicate or a parallel grouping starts a new run, and ToStringValue joins
 * items. Partition and the split methods are iterators, so their argument checks run only when
 * enumeration begins, not at the call.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorrilia.CoreLib.Linq
{
    public static class Extensions
    {
        /// <summary>
        /// Consecutive chunks of at most size items, in source order; e.g. 5 items by 2 give 2, 2, 1.
        /// </summary>
        public static IEnumerable<IEnumerable<T>> Partition<T>(this IEnumerable<T> source, int size)
        {
            if (source == null) throw new ArgumentNullException(nameof(source));
            if (size < 1) throw new ArgumentOutOfRangeException(nameof(size));

            // Each yielded chunk is a new list, so a caller that keeps an earlier chunk never sees
            // it refilled.
            var chunk = new List<T>(size);
            foreach (var item in source)
            {
                chunk.Add(item);
                if (chunk.Count == size)
                {
                    yield return chunk;
                    chunk = new List<T>(size);
                }
            }

            // An empty source yields nothing, not one empty chunk.
            if (chunk.Count > 0)
                yield return chunk;
        }

        /// <summary>
        /// Starts a new group before each item for which split(previous, current) is true.
        /// </summary>
        public static IEnumerable<IList<T>> SplitWithPrevious<T>(this IEnumerable<T> source, Func<T, T, bool> split) =>
            source.SplitWithPreviousAcknowledgeAnother(Enumerable.Empty<IList<T>>(), split);

        /// <summary>
        /// As SplitWithPrevious, and also splits at every position where another grouping of a
        /// parallel sequence starts a new group.
        /// </summary>
        public static IEnumerable<IList<T>> SplitWithPreviousAcknowledgeAnother<T, TAnother>(this IEnumerable<T> source, IEnumerable<IList<TAnother>> another, Func<T, T, bool> split)
        {
            if (source == null) throw new ArgumentNullException(nameof(source));
            if (another == null) throw new ArgumentNullException(nameof(another));
            if (split == null) throw new ArgumentNullException(nameof(split));

            // Start indexes of the other grouping. For example, groups of sizes 2 and 3 give {0,
            // 2}, so a new group is forced at item 2.
            var starts = new HashSet<int>();
            var position = 0;
            foreach (var group in another)
            {
                starts.Add(position);
                position += group.Count;
            }

            List<T> current = null;
            var index = 0;
            foreach (var item in source)
            {
                // The first item always opens a group, so neither index 0 in starts nor the
                // predicate is consulted for it.
                if (current == null)
                {
                    current = new List<T> { item };
                }
                else if (starts.Contains(index) || split(current[current.Count - 1], item))
                {
                    yield return current;
                    current = new List<T> { item };
                }
                else
                {
                    current.Add(item);
                }

                index++;
            }

            // An empty source yields no group at all.
            if (current != null)
                yield return current;
        }

        /// <summary>
        /// A null source gives null, not an empty string.
        /// </summary>
        public static string ToStringValue<T>(this IEnumerable<T> source, string separator) =>
            source == null ? null : string.Join(separator, source);
    }
}
