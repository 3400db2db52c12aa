using Dorrilia.CoreLib.Hashing;
using Dorrilia.CoreLib.Maths2d;
using Dorrilia.Integrations.Connection;
using Dorrilia.Integrations.Connection.Exceptions;
using Dorrilia.Plugins.Business.Interfaces;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Spreadsheet.Cell;
using Dorrilia.Spreadsheet.Models;
using Dorrilia.Spreadsheet.Range;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Dorrilia.Plugins.Business.Models
{
    /// <inheritdoc cref="IRangeValuesComparer" />
    public class RangeValuesComparer : RangeValuesReader, IRangeValuesComparer
    {
        /// <param name="getMetaDataFunc">A delegate that given a position in a range, retrieves its metadata.</param>
        public RangeValuesComparer(Func<ImmutableVector, IDimensionDataType[]> getMetaDataFunc) : base(getMetaDataFunc)
        {
        }

        /// <inheritdoc />
        public IDictionary<SeedFactorHash<long>, CellValueChange> GetChanges(IIndexedRange range, IEnumerable<(long[] lardId, (byte dataType, object value) values)> oldValues)
        {
            // Filled from parallel workers, so a concurrent dictionary is needed; a plain
            // Dictionary would corrupt under concurrent TryAdd.
            var dictionary = new ConcurrentDictionary<SeedFactorHash<long>, CellValueChange>();
            // Keys ignore ID order, so {3,7} and {7,3} address the same cell. Duplicate ID sets in
            // oldValues make ToDictionary throw before any cell is read.
            var lardDictionary = oldValues.ToDictionary(x => new SeedFactorHash<long>(x.lardId, ignoreOrder: true), x => x.values);

            // Cell order is not defined; the result depends only on the set of changed cells, not
            // on visiting order.
            ParallelForEach(range, (row, col) =>
            {
                // Unlike ReadValues, the position is not shifted by range.Offset here, so metadata
                // is looked up with the cell's own position.
                var cell = range[row, col];
                AddToDictionary(cell, lardDictionary, dictionary);
            });

            return dictionary;
        }

        /// <summary>
        /// Adds a change for one cell when its member IDs exist in oldValues and the value differs.
        /// Unwritable cells are not skipped here.
        /// </summary>
        internal virtual void AddToDictionary(IComparableCell cell, IDictionary<SeedFactorHash<long>, (byte dataType, object value)> oldValues, ConcurrentDictionary<SeedFactorHash<long>, CellValueChange> dictionaryToAddTo)
        {
            var metaData = GetMetaDataFunc(cell.Position);
            // Cells with no metadata, such as headings or blank margins, are not data cells and
            // produce no change.
            if (!metaData.Any()) return;
            var dimensionMembersIds = new SeedFactorHash<long>(
                metaData.Select(x => x.ID),
                ignoreOrder: true
            );

            // The line item is the first metadata entry carrying a DataType; its ID is kept only
            // when that entry also has a DimensionAid.
            var lineItemGuid = metaData.FirstOrDefault(item => item.DataType != null)?.DimensionAid;
            IDimensionDataType lineItem = metaData.FirstOrDefault(item => item.DataType != null);
            var lineItemId = lineItemGuid.HasValue ? lineItem?.ID : null;

            if (!TryGetCellValueChange(cell, dimensionMembersIds, lineItemId, oldValues, out var value)) return;

            // Two cells resolving to the same member set would overwrite each other on write-back,
            // so this is treated as a duplicate axis.
            if (!dictionaryToAddTo.TryAdd(dimensionMembersIds, value))
            {
                throw new DuplicateAxisInViewException(DimensionAxis.Page);
            }
        }

        /// <summary>
        /// Returns false both when the cell is unknown to oldValues and when its value is
        /// unchanged; cells new since the last fetch are never reported.
        /// </summary>
        internal virtual bool TryGetCellValueChange(IComparableCell cell, SeedFactorHash<long> dimensionMembersIds, long? lineItemId, IDictionary<SeedFactorHash<long>, (byte dataType, object value)> oldValues, out CellValueChange value)
        {
            value = null;
            if (!oldValues.TryGetValue(dimensionMembersIds, out var dorriliaData)) return false;
            // Item2 and Item1 are the value and dataType fields of the stored tuple.
            if (AreEqual(dorriliaData.Item2, cell.GetExcelValue)) return false;
            value = new CellValueChange(
                cell.Position,
                dimensionMembersIds,
                dorriliaData.value,
                cell.GetExcelValue,
                cell.HasFormula ? cell.Formula : string.Empty,
                dorriliaData.Item1,
                lineItemId);
            return true;
        }

        /// <summary>
        /// Null-tolerant equality shared with SheetValuesComparer.
        /// </summary>
        public static bool AreEqual(object oldValue, object newValue)
        {
            //nulls are equal
            if (oldValue == null && newValue == null)
            {
                return true;
            }
            
            // doubles need special handling
            if (oldValue is double oldValue2 && newValue is double newValue2)
            {
                // Binary representation of doubles differ in subatomic precision, so even if they evaluate the same they will differ by lots of small numbers
                // At the moment we are not doing anything server side to round or parse this data until they are sent to the server, so we can't know if two shallow values are the same on sight so we need to compare against a threshold
                // The thresholds will be system dependent but in testing the OX is a maximum of 2 significant figures more than the OA, so will state the OX has had it's precision "significantly" altered by parsing it if it disagrees with 16 sig figs, and leaves the rest under that to their system level precision when parsing themselves
                var diff = Math.Abs(oldValue2 - newValue2);
                // 0.1^16 is 1e-16, an absolute gap: 1e-17 apart counts equal. Larger values also
                // count equal when they differ by no more than one unit in the last bit.
                var threshold = Math.Pow(0.1, 16);
                var lastBit = Math.Max(Math.Abs(oldValue2), Math.Abs(newValue2)) * Math.Pow(2, -52);
                return diff < threshold || diff <= lastBit;
            }
            
            // if one is null then not equal
            if (oldValue == null || newValue == null)
            {
                // Reached with exactly one null, or with a double against a non-double, which
                // falls to Equals below.
                return false;
            }
            
            // if value not null compare equality
            return oldValue.Equals(newValue);
        }
    }
}
