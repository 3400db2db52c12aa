/*
 * Reads every cell of an indexed range in parallel into a dictionary keyed by a hash of the cell's
 * dimension member IDs. Metadata is looked up at the position relative to the range offset; cells
 * with no metadata or that are not writable are skipped, and a subclass hook decides what, if
 * anything, to store. Two cells resolving to the same member set raise a duplicate-axis error.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dorrilia.CoreLib.Hashing;
using Dorrilia.CoreLib.Maths2d;
using Dorrilia.Integrations.Connection;
using Dorrilia.Integrations.Connection.Exceptions;
using Dorrilia.Plugins.Business.Interfaces;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Spreadsheet.Cell;
using Dorrilia.Spreadsheet.Range;

namespace Dorrilia.Plugins.Business.Models
{
    /// <inheritdoc cref="IRangeValuesReader&lt;T&gt;" />
    public abstract class RangeValuesReader<T> : IRangeValuesReader<T>
    {
        protected RangeValuesReader(Func<ImmutableVector, IDimensionDataType[]> getMetaDataFunc)
        {
            // Every cell lookup goes through this delegate, so a null one fails at construction
            // instead of in the middle of a read.
            GetMetaDataFunc = getMetaDataFunc ?? throw new ArgumentNullException(nameof(getMetaDataFunc));
        }

        /// <inheritdoc />
        public IDictionary<SeedFactorHash<long>, T> ReadValues(IIndexedRange range)
        {
            var dictionary = new ConcurrentDictionary<SeedFactorHash<long>, T>();

            void action(int row, int col)
            {
                var cell = range[row, col];
                // Lookup uses the offset-relative position: a cell at (5,3) in a range with offset
                // (4,2) asks for metadata at (1,1).
                var position = cell.Position - range.Offset;
                AddToDictionary(position, cell, dictionary);
            }

            ParallelForEach(range, action);

            return dictionary;
        }

        /// <summary>
        /// Flattens rows and columns into pairs, e.g. a 2 by 3 range gives six pairs from (0,0) to
        /// (1,2), then runs the action on them in parallel, so the action must tolerate concurrent
        /// calls.
        /// </summary>
        protected void ParallelForEach(IIndexedRange range, Action<int, int> action) =>
            Parallel.ForEach(Enumerable.Range(0, range.Height)
                .SelectMany(row => Enumerable.Range(0, range.Width),
                    (row, col) => new {Row = row, Col = col}), cellPosition => action(cellPosition.Row, cellPosition.Col));

        private void AddToDictionary(ImmutableVector position, PositionedCell cell,
            ConcurrentDictionary<SeedFactorHash<long>, T> dictionary)
        {
            var metaData = GetMetaDataFunc(position);

            if (!metaData.Any() || !cell.IsWritable) return;

            // ignoreOrder makes the key depend on the set of member IDs, not on the order the
            // metadata lists them.
            var dimensionMembersIds = new SeedFactorHash<long>(metaData.Select(x => x.ID), ignoreOrder: true);

            // TryAdd fails when another cell already stored the same member set, which is reported
            // as a duplicate page axis.
            if (TryGetReturnValue(cell, out var value) && !dictionary.TryAdd(dimensionMembersIds, value))
            {
                throw new DuplicateAxisInViewException(DimensionAxis.Page);
            }
        }

        /// <summary>
        /// The default stores nothing, so a reader that does not override it always returns an
        /// empty dictionary.
        /// </summary>
        protected virtual bool TryGetReturnValue(PositionedCell cell, out T value)
        {
            value = default(T);
            return false;
        }

        protected Func<ImmutableVector, IDimensionDataType[]> GetMetaDataFunc { get; }
    }

    public class RangeValuesReader : RangeValuesReader<(ImmutableVector position, byte dataType, object value)>
    {
        public RangeValuesReader(
            Func<ImmutableVector, IDimensionDataType[]> getMetaDataFunc) : base(getMetaDataFunc)
        {
        }

        protected override bool TryGetReturnValue(PositionedCell cell, out (ImmutableVector position, byte dataType, object value) value)
        {
            // Stores the cell's absolute position, not the relative one used for the metadata
            // lookup.
            value = (cell.Position, cell.GetCellType, cell.GetExcelValue);
            return true;
        }
    }
}
