/*
 * Bridges observables and parallel work: ToTask runs sequences under a concurrency cap and gathers
 * their results, while the subscribe helpers push each incoming batch's items to an observer from
 * several threads at once. The indexed variant also creates items for every index
 * 0..cellTotalCount-1 that no batch supplied, filling gaps inside a batch as it arrives and gaps
 * before, between and after batches on completion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Dorrilia.CoreLib.Partitioning;

namespace Dorrilia.CoreLib.Reactive
{
    public static class Extensions
    {
        /// <summary>
        /// Runs the sequences with limited concurrency and gathers their results
        /// </summary>
        public static Task<T[]> ToTask<T>(this IEnumerable<IObservable<T>> sequences, int maxConcurrency = 5)
        {
            if (sequences == null) throw new ArgumentNullException("sequences");

            // ToArray fixes one set of tasks, so those started below are the ones WhenAll
            // observes.
            var coldTasks = sequences.Select(x => x.ToColdTask()).ToArray();
            // ParallelOptions throws ArgumentOutOfRangeException here for 0 or below -1.
            var options = new ParallelOptions { MaxDegreeOfParallelism = maxConcurrency };

            Task.Run(() => Parallel.ForEach(coldTasks, options, coldTask =>
            {
                coldTask.Start();
                // Blocking on each task is what caps concurrency; failures are swallowed here and
                // surface through WhenAll.
                try { coldTask.Wait(); } catch (AggregateException) { }
            }));

            return Task.WhenAll(coldTasks);
        }

        /// <summary>
        /// Wraps the sequence into a task that is not started yet
        /// </summary>
        public static Task<T> ToColdTask<T>(this IObservable<T> sequence)
        {
            if (sequence == null) throw new ArgumentNullException("sequence");

            // Subscribes only when run and blocks until the observable ends, yielding its last
            // element; failures are stored nested in the AggregateException from Result.
            return new Task<T>(() => TaskObservableExtensions.ToTask(sequence).Result);
        }

        public static IDisposable ParallelSubscribeSafe<T>(this IObservable<IEnumerable<T>> source, IObserver<T> observer)
        {
            if (source == null) throw new ArgumentNullException("source");
            if (observer == null) throw new ArgumentNullException("observer");

            return source.SubscribeSafe(Observer.Create<IEnumerable<T>>(
                items =>
                {
                    // Blocks until the whole batch is pushed, but within it OnNext runs
                    // concurrently and in no fixed order.
                    Parallel.ForEach(items, item =>
                    {
                        observer.OnNext(item);
                    });
                },
                error =>
                {
                    observer.OnError(error);
                },
                () =>
                {
                    observer.OnCompleted();
                }));
        }

        public static IDisposable ParallelSubscribeSafeIndexedInsertMissing<T>(this IObservable<IList<T>> source, IObserver<T> observer, long cellTotalCount, int maxConcurrency = 16)
            where T : IIndex, new()
        {
            if (source == null) throw new ArgumentNullException("source");
            if (observer == null) throw new ArgumentNullException("observer");
            if (maxConcurrency < 1) throw new ArgumentOutOfRangeException("maxConcurrency", "Cannot be less than 1");

            var gapStart = new List<long> { 0 };
            var gapEnd = new List<long> { cellTotalCount - 1 };

            return source.SubscribeSafe(Observer.Create<IList<T>>(
                items =>
                {
                    if (items.Count > 0)
                    {
                        // A batch closes the open gap before its first Index and opens one after
                        // its last.
                        gapEnd.Add(items[0].Index - 1);
                        gapStart.Add(items[items.Count - 1].Index + 1);
                    }

                    new SequentialPartitioningFillingMissing<T>(items)
                        .AsParallel()
                        .WithDegreeOfParallelism(maxConcurrency)
                        .ForAll(item =>
                        {
                            observer.OnNext(item);
                        });
                },
                error =>
                {
                    observer.OnError(error);
                },
                () =>
                {
                    // Sorting pairs starts and ends by rank: 10 cells with batches 2-4 and 7-8
                    // give starts 0,5,9 and ends 1,6,9, emitting 0-1, 5-6 and 9.
                    gapStart.Sort();
                    gapEnd.Sort();

                    for (var i = 0; i < gapStart.Count; i++)
                    {
                        for (var index = gapStart[i]; index <= gapEnd[i]; index++)
                        {
                            observer.OnNext(new T { Index = index });
                        }
                    }

                    observer.OnCompleted();
                }));
        }
    }
}
