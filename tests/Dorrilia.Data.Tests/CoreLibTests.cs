/*
 * Unit tests for the core library's gap-filling partitioner, the continue-on-current-thread
 * awaiter, and the two-dimensional linked list and array view. Each test works on small in-memory
 * data.
 */
using System.Linq;
using System.Threading.Tasks;
using Dorrilia.CoreLib.Collections.Generic2d;
using Dorrilia.CoreLib.Maths2d;
using Dorrilia.CoreLib.Partitioning;
using Dorrilia.CoreLib.Threading.Tasks;
using Xunit;

namespace Dorrilia.Data.Tests
{
    public class CoreLibTests
    {
        /// <summary>
        /// A minimal IIndex element: Index places it in the sequence, and Value lets the test tell
        /// supplied items from the ones the partitioner fills in.
        /// </summary>
        public class Item : IIndex
        {
            public long Index { get; set; }
            public string Value { get; set; }
        }

        [Fact]
        public void Partitioning_fills_the_gaps_between_batches()
        {
            var items = new[] { 0, 1, 5, 6 }.Select(i => new Item { Index = i, Value = "v" }).ToList();

            // Items 0, 1, 5 and 6 are split two ways. The partitioner must supply indexes 2 to 4,
            // so that the partitions together cover 0 to 6.
            var partitions = new SequentialPartitioningFillingMissing<Item>(items).GetPartitions(2);
            // Each partition is an enumerator, not an enumerable, so it is drained by hand with
            // MoveNext into a list.
            var all = partitions.SelectMany(p => { var list = new System.Collections.Generic.List<Item>(); while (p.MoveNext()) list.Add(p.Current); return list; }).ToList();

            Assert.Equal(Enumerable.Range(0, 7).Select(i => (long)i), all.Select(x => x.Index).OrderBy(x => x));
            // Every supplied item carries "v", so an item whose Value is null can only be one the
            // partitioner made for a gap.
            Assert.Equal(new long[] { 2, 3, 4 }, all.Where(x => x.Value == null).Select(x => x.Index).OrderBy(x => x));
        }

        [Fact]
        public async Task An_await_that_continues_on_the_current_thread_resumes_on_a_thread_without_a_dispatcher()
        {
            // Task.Run moves the await onto a thread-pool thread, which has no dispatcher, so
            // ContinueOnCurrentThread has to resume there on its own.
            var awaited = Task.Run(async () => await Task.Delay(10).ContinueWith(_ => 1).ContinueOnCurrentThread());

            // The race against a ten-second delay turns a hang into a failed assertion instead of
            // a stuck test run.
            Assert.Same(awaited, await Task.WhenAny(awaited, Task.Delay(10000)));
            Assert.Equal(1, await awaited);
        }

        [Fact]
        public void LinkedList2d_keeps_rows_and_columns_of_the_array_and_removes_a_row()
        {
            // The array has two rows of three, so its first column reads 1, 4. Removing the first
            // row leaves height 1 and the row 4, 5, 6.
            var list = new LinkedList2d<int>(new[,] { { 1, 2, 3 }, { 4, 5, 6 } });

            Assert.Equal(new[] { 1, 4 }, list.GetColumnEnumerable().First().Select(node => node.Value));
            list.RemoveFirstRow();

            Assert.Equal(1, list.Height);
            Assert.Equal(new[] { 4, 5, 6 }, list.GetRowEnumerable().Single().Select(node => node.Value));
        }

        [Fact]
        public void Array2dView_reads_its_window_relative_to_the_offset()
        {
            var data = new[,] { { 1, 2, 3 }, { 4, 5, 6 }, { 7, 8, 9 } };
            // Offset (1,1) with size (2,2) covers data rows 1–2 and columns 1–2. view[0,1]
            // therefore reads data[1,2], which is 6, and the view's second row reads data[2,1] and
            // data[2,2], which are 8 and 9.
            var view = new Array2dView<int>((row, column) => data[row, column], new ImmutableVector(1, 1), new ImmutableVector(2, 2));

            Assert.Equal(6, view[0, 1]);
            Assert.Equal(new[] { 8, 9 }, view.GetRowEnumerable().Skip(1).Single());
        }
    }
}
