/*
 * Splits a read of take items into consecutive (skip, count) pages and subscribes to every page's
 * stream together, with no limit on how many run at once. Merge forwards items as each page's
 * stream yields them, so results from different pages interleave and do not follow skip order.
 * Pages builds the page list lazily and ReadPages turns each page into one reader call. The
 * ReadParallel overloads differ only in how many leading arguments they pass on, while
 * ReadParallelUnorderedBlock gathers each page into a single list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;

namespace Dorrilia.Plugins.Data
{
    /// <summary>
    /// Reads take items as pages of pageSize requested together; items arrive in page-completion
    /// order.
    /// </summary>
    public static class PaginatedReaderExtensions
    {
        /// <summary>
        /// Example: take 60000 with pageSize 25000 yields (0,25000), (25000,25000), (50000,10000).
        /// Math.Min keeps the last page short, and take 0 yields no pages, so the merged result
        /// completes without items.
        /// </summary>
        private static IEnumerable<(uint Skip, uint Take)> Pages(uint take, uint pageSize)
        {
            // Because this is an iterator, the check runs only when the pages are enumerated,
            // which happens at subscription and not when a ReadParallel method is called.
            if (pageSize == 0) throw new ArgumentOutOfRangeException(nameof(pageSize));

            for (uint skip = 0; skip < take; skip += pageSize)
                yield return (skip, Math.Min(pageSize, take - skip));
        }

        /// <summary>
        /// Select is lazy, so read runs for each page only as Merge enumerates the pages on
        /// subscription. A later subscription therefore issues every read again.
        /// </summary>
        private static IObservable<TResult> ReadPages<TResult>(uint take, uint pageSize, Func<uint, uint, IObservable<TResult>> read) =>
            Pages(take, pageSize).Select(page => read(page.Skip, page.Take)).Merge();

        /// <summary>
        /// Each page's stream is collected into one list, which is emitted when that page
        /// completes. Lists arrive in completion order, so the one for skip 25000 can come before
        /// the one for skip 0.
        /// </summary>
        public static IObservable<IList<TResult>> ReadParallelUnorderedBlock<TArg1, TResult>(this IPaginatedReader<TArg1, TResult> reader, TArg1 arg1, uint take, uint pageSize = 25000, CancellationToken cancellationToken = default) =>
            Pages(take, pageSize).Select(page => reader.Read(arg1, page.Skip, page.Take, cancellationToken).ToList()).Merge();

        /// <summary>
        /// This overload and the ones below pass their leading arguments and the token unchanged to
        /// every page's Read. Only skip and count vary between pages.
        /// </summary>
        public static IObservable<TResult> ReadParallel<TResult>(this IPaginatedReader<TResult> reader, uint take, uint pageSize = 25000, CancellationToken cancellationToken = default) =>
            ReadPages(take, pageSize, (skip, count) => reader.Read(skip, count, cancellationToken));

        public static IObservable<TResult> ReadParallel<TArg1, TResult>(this IPaginatedReader<TArg1, TResult> reader, TArg1 arg1, uint take, uint pageSize = 25000, CancellationToken cancellationToken = default) =>
            ReadPages(take, pageSize, (skip, count) => reader.Read(arg1, skip, count, cancellationToken));

        public static IObservable<TResult> ReadParallel<TArg1, TArg2, TResult>(this IPaginatedReader<TArg1, TArg2, TResult> reader, TArg1 arg1, TArg2 arg2, uint take, uint pageSize = 25000, CancellationToken cancellationToken = default) =>
            ReadPages(take, pageSize, (skip, count) => reader.Read(arg1, arg2, skip, count, cancellationToken));

        public static IObservable<TResult> ReadParallel<TArg1, TArg2, TArg3, TResult>(this IPaginatedReader<TArg1, TArg2, TArg3, TResult> reader, TArg1 arg1, TArg2 arg2, TArg3 arg3, uint take, uint pageSize = 25000, CancellationToken cancellationToken = default) =>
            ReadPages(take, pageSize, (skip, count) => reader.Read(arg1, arg2, arg3, skip, count, cancellationToken));

        public static IObservable<TResult> ReadParallel<TArg1, TArg2, TArg3, TArg4, TResult>(this IPaginatedReader<TArg1, TArg2, TArg3, TArg4, TResult> reader, TArg1 arg1, TArg2 arg2, TArg3 arg3, TArg4 arg4, uint take, uint pageSize = 25000, CancellationToken cancellationToken = default) =>
            ReadPages(take, pageSize, (skip, count) => reader.Read(arg1, arg2, arg3, arg4, skip, count, cancellationToken));

        public static IObservable<TResult> ReadParallel<TArg1, TArg2, TArg3, TArg4, TArg5, TResult>(this IPaginatedReader<TArg1, TArg2, TArg3, TArg4, TArg5, TResult> reader, TArg1 arg1, TArg2 arg2, TArg3 arg3, TArg4 arg4, TArg5 arg5, uint take, uint pageSize = 25000, CancellationToken cancellationToken = default) =>
            ReadPages(take, pageSize, (skip, count) => reader.Read(arg1, arg2, arg3, arg4, arg5, skip, count, cancellationToken));

        public static IObservable<TResult> ReadParallel<TArg1, TArg2, TArg3, TArg4, TArg5, TArg6, TResult>(this IPaginatedReader<TArg1, TArg2, TArg3, TArg4, TArg5, TArg6, TResult> reader, TArg1 arg1, TArg2 arg2, TArg3 arg3, TArg4 arg4, TArg5 arg5, TArg6 arg6, uint take, uint pageSize = 25000, CancellationToken cancellationToken = default) =>
            ReadPages(take, pageSize, (skip, count) => reader.Read(arg1, arg2, arg3, arg4, arg5, arg6, skip, count, cancellationToken));
    }
}
