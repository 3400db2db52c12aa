/*
 * Splits an index-ordered list into contiguous batches for PLINQ and, while each batch is
 * enumerated, creates new items for each Index missing between neighbouring items. GetPartitions
 * computes batch bounds and records each batch's first and last item in shared arrays; the lazily
 * run enumerators read them to split every gap between two batches, the earlier batch emitting the
 * first ceil(gap/2) indices and the later one the rest. Indices before the first item or after the
 * last are left to the caller.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Dorrilia.CoreLib.Partitioning
{
    public class SequentialPartitioningFillingMissing<TSource> : Partitioner<TSource> where TSource : IIndex, new()
    {
        private readonly IList<TSource> source;

        /// <summary>
        /// Represents the first item of each batch
        /// </summary>
        private IIndex[] firstItems;
        /// <summary>
        /// Represents the last item of each batch
        /// </summary>
        private IIndex[] lastItems;

        public SequentialPartitioningFillingMissing(IList<TSource> source)
        {
            if (source == null) throw new ArgumentNullException("source");
            this.source = source;
        }

        /// <summary>
        /// Only the fixed partitions from GetPartitions are offered.
        /// </summary>
        public override bool SupportsDynamicPartitions
        {
            get { return false; }
        }

        public override IList<IEnumerator<TSource>> GetPartitions(int partitionCount)
        {
            var batchSize = GetBatchSize(partitionCount, source.Count);
            var maxDegreeOfParallelism = 0;

            // More partitions than items gives one item per batch; an empty source gives no
            // batches.
            if (partitionCount > source.Count)
            {
                maxDegreeOfParallelism = source.Count;
            }
            else
            {
                // Batches can run out first: 9 items over 4 partitions gives batchSize 3 and three
                // batches, leaving the fourth partition empty.
                maxDegreeOfParallelism = (int)Math.Ceiling(source.Count / (double)batchSize);
            }

            var list = new List<IEnumerator<TSource>>(partitionCount);
            firstItems = new IIndex[maxDegreeOfParallelism];
            lastItems = new IIndex[maxDegreeOfParallelism];

            // Both arrays are complete before the list is returned, as enumerators read them only
            // while running; another GetPartitions call on this instance replaces them under
            // earlier enumerators.
            for (var i = 0; i < partitionCount; i++)
            {
                if (i < maxDegreeOfParallelism)
                {
                    firstItems[i] = source[GetStartPosition(i, batchSize)];
                    lastItems[i] = source[GetEndPosition(i, batchSize, source.Count)];
                    // maxDegreeOfParallelism is passed as partitionCount, so the last non-empty
                    // batch skips the trailing fill.
                    list.Add(GetEnumerator(i, maxDegreeOfParallelism, batchSize));
                }
                else
                {
                    list.Add(Enumerable.Empty<TSource>().GetEnumerator());
                }
            }

            return list;
        }

        private static int GetBatchSize(int partitionCount, int totalElementsCount)
        {
            return (int)Math.Ceiling(totalElementsCount / (double)partitionCount);
        }

        private static int GetStartPosition(int partition, int batchSize)
        {
            return batchSize * partition;
        }

        private static int GetEndPosition(int partition, int batchSize, int totalElementsCount)
        {
            var endPosition = batchSize * (partition + 1);
            if (endPosition > totalElementsCount)
            {
                endPosition = totalElementsCount;
            }
            return endPosition - 1;
        }

        private static long ElementsToAddFirst(int partition, IIndex[] firstItems, IIndex[] lastItems)
        {
            if (partition == 0)
            {
                return 0;
            }

            var lastValueIndexInPreviousBatch = lastItems[partition - 1].Index;
            var elementsToInsert = firstItems[partition].Index - lastValueIndexInPreviousBatch - 1;

            if (elementsToInsert <= 0)
            {
                return 0;
            }
            // The gap counts indices strictly between the previous batch's last item and this
            // batch's first; this batch takes the floor half, e.g. Index 4 then 10 gives gap 5 and
            // 2 leading items.
            return elementsToInsert / 2;
        }

        private static long ElementsToAddLast(int partition, int partitionCount, IIndex[] firstItems, IIndex[] lastItems)
        {
            if (partition + 1 == partitionCount || partitionCount == 1)
            {
                return 0;
            }

            var lastValueIndexInThisBatch = lastItems[partition].Index;
            var elementsToInsert = firstItems[partition + 1].Index - lastValueIndexInThisBatch - 1;
            if (elementsToInsert <= 0)
            {
                return 0;
            }

            // The ceiling half goes to the earlier batch, so both shares sum to the gap: gap 5
            // gives 3 trailing items, 5 to 7.
            return (int)Math.Ceiling(elementsToInsert / 2.0);
        }

        private IEnumerator<TSource> GetEnumerator(int partition, int partitionCount, int batchSize)
        {
            var startPosition = GetStartPosition(partition, batchSize);
            var endPosition = GetEndPosition(partition, batchSize, source.Count);
            var position = startPosition;
            var currentElement = 0L;

            var elementsNumberToInsert = ElementsToAddFirst(partition, firstItems, lastItems);

            if (elementsNumberToInsert != 0)
            {
                var firstValue = source[startPosition];
                var valueToInsertStartIndex = firstValue.Index - 1;
                // Starts below the share so the fill ends at first Index - 1: first Index 10 and
                // share 2 start at 7 and yield 8 and 9.
                currentElement = valueToInsertStartIndex - elementsNumberToInsert;
                foreach (var missingElement in InsertMissingValues(currentElement, valueToInsertStartIndex))
                {
                    yield return missingElement;
                }
            }


            while (position <= endPosition)
            {
                var value = source[position];

                if (position == startPosition)
                {
                    currentElement = value.Index;
                }
                else
                {
                    var nextElement = value.Index;
                    // Fills between neighbours, e.g. 2 then 5 yields 3 and 4; equal or descending
                    // neighbours yield nothing.
                    foreach (var missingElement in InsertMissingValues(currentElement, nextElement - 1))
                    {
                        yield return missingElement;
                    }

                    currentElement = nextElement;
                }

                position++;

                yield return value;
            }

            var elementsNumberToInsertLast = ElementsToAddLast(partition, partitionCount, firstItems, lastItems);

            if (elementsNumberToInsertLast != 0)
            {
                // currentElement is the batch's last Index here, so the trailing share follows on
                // directly.
                var lastIndexToInsert = currentElement + elementsNumberToInsertLast;
                foreach (var missingElement in InsertMissingValues(currentElement, lastIndexToInsert))
                {
                    yield return missingElement;
                }
            }
        }

        private static IEnumerable<TSource> InsertMissingValues(long lastIndexMet, long lastIndexToInsert)
        {
            while (lastIndexMet < lastIndexToInsert)
            {
                // New items get only Index set; pre-increment means lastIndexMet itself is never
                // emitted.
                var element = new TSource { Index = ++lastIndexMet };
                yield return element;
            }
        }
    }
}
