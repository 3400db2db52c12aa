/*
 * Lays out a pivot grid whose row and column headers are cartesian products of dimension member
 * lists, and converts between cell positions and the members that label them using mixed-radix
 * arithmetic. The constructor fixes a row-header rectangle, a column-header rectangle and a cell
 * rectangle offset by both header sizes. GetMetaData decodes a position relative to the cell area
 * into one member per dimension. GetPositions encodes a set of members back into that position
 * through member-to-index maps that are built lazily. Page members carry no position and are only
 * appended.
 */
using Dorrilia.CoreLib.Linq2d;
using Dorrilia.CoreLib.Maths2d;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorrilia.Plugins.Business.GridShape
{
    public class PureMathsGridShape<T> : IGridShape<T>
    {
        /// <summary>
        /// Each inner sequence is one dimension's members in display order, and the outer order is
        /// the nesting order: the first dimension varies slowest because its stride is the product
        /// of all later ones.
        /// </summary>
        private readonly IEnumerable<IEnumerable<T>> _rowMetaData;
        private readonly IEnumerable<IEnumerable<T>> _columnMetaData;
        private readonly IEnumerable<T> _pageMetaData;

        /// <summary>
        /// Built on the first GetPositions call. Row map values are (dimension index, member
        /// index). Column map values are (member index, dimension index).
        /// </summary>
        private readonly Lazy<Dictionary<T, ImmutableVector>> _rowPositions;
        private readonly Lazy<Dictionary<T, ImmutableVector>> _colPositions;

        public ImmutableRectangle RowMetaDataRectangle { get; }
        public ImmutableRectangle ColumnMetaDataRectangle { get; }
        public ImmutableRectangle CellDataRectangle { get; }

        /// <summary>
        /// Product of the member counts, and 1 for an empty set. For example, dimensions of 2, 3
        /// and 4 members give 24. A dimension with no members makes the product 0.
        /// </summary>
        private static int GetCartesianCount(IEnumerable<IEnumerable<T>> set) => set.Aggregate(1, (total, next) => total *= next.Count());

        public PureMathsGridShape(IEnumerable<IEnumerable<T>> rowMetaData, IEnumerable<IEnumerable<T>> columnMetaData, IEnumerable<T> pageMetaData = null, int? columnDimensionCount = null, int? rowDimensionCount = null)
        {
            if (rowMetaData == null)
            {
                throw new ArgumentNullException(nameof(rowMetaData));
            }
            if (columnMetaData == null)
            {
                throw new ArgumentNullException(nameof(columnMetaData));
            }

            // Only the outer sequences are materialised here. Each inner member sequence is kept
            // as passed and is enumerated again by later Count and ElementAt calls.
            _rowMetaData = rowMetaData.ToArray();
            _columnMetaData = columnMetaData.ToArray();

            // Member values must be unique across row and column dimensions together, because the
            // position maps key on the member alone. Page members are not part of this check.
            if (_rowMetaData.Concat(_columnMetaData).SelectMany(x => x).GroupBy(x => x).Any(x => x.Count() > 1))
            {
                throw new ArgumentException("Data sets cannot contain duplicates");
            }

            _pageMetaData = pageMetaData ?? Enumerable.Empty<T>();

            // totalCellCount is the number of data rows and totalColCount the number of data
            // columns. An axis with no dimensions counts as one.
            int totalCellCount = _rowMetaData.Any() ? GetCartesianCount(_rowMetaData) : 1;
            int totalColCount = _columnMetaData.Any() ? GetCartesianCount(_columnMetaData) : 1;

            // Every value is lifted to at least 1, so an empty axis or a zero product still yields
            // a one-unit band. For example, row dimensions of 2 and 3 members with one column
            // dimension give arguments (0, 1, 2, 6).
            RowMetaDataRectangle = new ImmutableRectangle(0, Math.Max(_columnMetaData.Count(), 1), Math.Max(_rowMetaData.Count(), 1), Math.Max(totalCellCount, 1));

            ColumnMetaDataRectangle = new ImmutableRectangle(Math.Max(_rowMetaData.Count(), 1), 0, Math.Max(totalColCount, 1), Math.Max(_columnMetaData.Count(), 1));

            // The cell area starts where both header bands end, and that is the Offset GetMetaData
            // adds back. When columnDimensionCount and rowDimensionCount are given, they replace
            // the computed column and row totals.
            CellDataRectangle = new ImmutableRectangle(Math.Max(_rowMetaData.Count(), 1), Math.Max(_columnMetaData.Count(), 1), columnDimensionCount ?? Math.Max(totalColCount, 1), rowDimensionCount ?? Math.Max(totalCellCount, 1));

            // Null members are left out of both maps, so GetPositions can never match them.
            _colPositions = new Lazy<Dictionary<T, ImmutableVector>>(() => _columnMetaData.SelectMany((cells, rowIndex) => cells.Select((cell, colIndex) => new { Cell = cell, RowIndex = rowIndex, ColIndex = colIndex })).Where(x => x.Cell != null).ToDictionary(x => x.Cell, x => new ImmutableVector(x.ColIndex, x.RowIndex)));

            _rowPositions = new Lazy<Dictionary<T, ImmutableVector>>(() => _rowMetaData.SelectMany((cells, colIndex) => cells.Select((cell, rowIndex) => new { Cell = cell, RowIndex = rowIndex, ColIndex = colIndex })).Where(x => x.Cell != null).ToDictionary(x => x.Cell, x => new ImmutableVector(x.ColIndex, x.RowIndex)));
        }

        /// <summary>
        /// Decodes Y against the row dimensions and X against the column dimensions. It yields row
        /// members in dimension order, then column members, then every page member. Example with
        /// row dimensions of 2 and 3 members and Y = 4: the first stride is 3, giving (4 / 3) % 2 =
        /// 1, and the second stride is 1, giving 4 % 3 = 1.
        /// </summary>
        public IEnumerable<(T, MetaDataPosition)> GetMetaData(ImmutableVector relativePosition)
        {
            // relativePosition is measured from the cell area's corner, so the offset is added
            // back before the test. Because this is an iterator, the check runs only when the
            // result is enumerated, and a position outside the area yields nothing.
            if (!CellDataRectangle.Contains(relativePosition + CellDataRectangle.Offset))
            {
                yield break;
            }

            int index = 0;
            foreach (var rowMembers in _rowMetaData)
            {
                // The stride for this dimension is the number of combinations of all later
                // dimensions.
                var modulo = GetCartesianCount(_rowMetaData.Skip(index + 1));
                var memberIndex = (relativePosition.Y / modulo) % rowMembers.Count();
                yield return (rowMembers.ElementAt(memberIndex), MetaDataPosition.Rows);
                index++;
            }

            index = 0;
            foreach (var colMembers in _columnMetaData)
            {
                var modulo = GetCartesianCount(_columnMetaData.Skip(index + 1));
                var memberIndex = (relativePosition.X / modulo) % colMembers.Count();
                yield return (colMembers.ElementAt(memberIndex), MetaDataPosition.Columns);
                index++;
            }

            foreach (var pageMetaData in _pageMetaData)
            {
                yield return (pageMetaData, MetaDataPosition.Page);
            }
        }

        /// <summary>
        /// Uses the same decoding but restricted to one axis. The Page axis skips the bounds check
        /// and returns the page members for any position. An axis value not handled by the switch
        /// yields nothing.
        /// </summary>
        public IEnumerable<(T, MetaDataPosition)> GetMetaData(MetaDataPosition axis, ImmutableVector relativePosition)
        {
            if (!CellDataRectangle.Contains(relativePosition + CellDataRectangle.Offset) && axis != MetaDataPosition.Page)
            {
                yield break;
            }

            int index = 0;
            switch (axis)
            {
                case MetaDataPosition.Page:
                    foreach (var pageMetaData in _pageMetaData)
                    {
                        yield return (pageMetaData, MetaDataPosition.Page);
                    }
                    break;
                case MetaDataPosition.Rows:
                    foreach (var rowMembers in _rowMetaData)
                    {
                        var modulo = GetCartesianCount(_rowMetaData.Skip(index + 1));
                        var memberIndex = (relativePosition.Y / modulo) % rowMembers.Count();
                        yield return (rowMembers.ElementAt(memberIndex), MetaDataPosition.Rows);
                        index++;
                    }
                    break;
                case MetaDataPosition.Columns:
                    foreach (var colMembers in _columnMetaData)
                    {
                        var modulo = GetCartesianCount(_columnMetaData.Skip(index + 1));
                        var memberIndex = (relativePosition.X / modulo) % colMembers.Count();
                        yield return (colMembers.ElementAt(memberIndex), MetaDataPosition.Columns);
                        index++;
                    }
                    break;
            }
        }

        /// <summary>
        /// Acts as the inverse of GetMetaData. Each member is looked up in its own axis map and
        /// members not found are dropped. A vector is returned only when the match counts equal
        /// each axis's dimension count, so the result has at most one element.
        /// </summary>
        public IEnumerable<ImmutableVector> GetPositions(IEnumerable<(T, MetaDataPosition)> metaData)
        {
            if (metaData == null)
            {
                throw new ArgumentNullException(nameof(metaData));
            }

            // metaData is enumerated here and again by each filter below.
            if (metaData.Count() < 2)
            {
                throw new ArgumentException("Not enough metaData provided");
            }

            var columnMemberMetaData = metaData.Where(x => x.Item2 == MetaDataPosition.Columns && _colPositions.Value.ContainsKey(x.Item1)).Select(x => _colPositions.Value[x.Item1]).ToArray();
            var rowMemberMetaData = metaData.Where(x => x.Item2 == MetaDataPosition.Rows && _rowPositions.Value.ContainsKey(x.Item1)).Select(x => _rowPositions.Value[x.Item1]).ToArray();

            if (columnMemberMetaData.Length != _columnMetaData.Count() || rowMemberMetaData.Length != _rowMetaData.Count())
            {
                return Enumerable.Empty<ImmutableVector>();
            }

            // Sums member index times stride over the dimensions. With the earlier example, row
            // members at index 1 and 1 give 1 × 3 + 1 × 1 = 4.
            var positionX = columnMemberMetaData.Sum(x => GetCartesianCount(_columnMetaData.Skip(x.Y + 1)) * x.X);
            var y = rowMemberMetaData.Sum(x => GetCartesianCount(_rowMetaData.Skip(x.X + 1)) * x.Y);

            return new[] { new ImmutableVector(positionX, y) };
        }
    }
}
