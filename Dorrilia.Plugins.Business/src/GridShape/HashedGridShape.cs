/*
 * Lays out a pivot-style grid from explicit member lists. Each row entry holds the members
 * describing one data row, each column entry those of one data column, and page members apply to
 * every cell. The constructor fixes the header and data rectangles and indexes each row and column
 * by its member sequence. GetMetaData then maps a data position to members, and GetPositions maps
 * members back to positions by lookup instead of scanning. All state is set in the constructor and
 * only read afterwards.
 */
namespace Dorrilia.Plugins.Business.GridShape
{
    using Dorrilia.CoreLib.Maths2d;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;

    public class HashedGridShape<T> : IGridShape<T>
    {
        private readonly IEnumerable<T>[] RowMetaData;
        private readonly IEnumerable<T>[] ColumnMetaData;

        private readonly IEnumerable<T> PageMetaData;

        /// <summary>
        /// Keyed by GetCacheKey of a member sequence; each value lists, in ascending order, every
        /// row or column index that has exactly that sequence.
        /// </summary>
        private readonly ConcurrentDictionary<object, List<int>> RowCache, ColCache;

        /// <summary>
        /// Shared key for every empty member list, which has no Tuple form.
        /// </summary>
        private static readonly object EmptySetKey = new object();

        //because array comparison is ref only we need to right our own cachekey generator.
        private static object GetCacheKey(T[] items)
        {
            // Tuple keys compare element by element, so order matters: (a, b) and (b, a) are
            // different keys. More than six members throw, both while building the caches and in
            // GetPositions.
            if (items.Length == 0)
            {
                return EmptySetKey;
            }
            if (items.Length == 1)
            {
                return Tuple.Create(items[0]);
            }
            if (items.Length == 2)
            {
                return Tuple.Create(items[0], items[1]);
            }
            if (items.Length == 3)
            {
                return Tuple.Create(items[0], items[1], items[2]);
            }
            if (items.Length == 4)
            {
                return Tuple.Create(items[0], items[1], items[2], items[3]);
            }
            if (items.Length == 5)
            {
                return Tuple.Create(items[0], items[1], items[2], items[3], items[4]);
            }
            if (items.Length == 6)
            {
                return Tuple.Create(items[0], items[1], items[2], items[3], items[4], items[5]);
            }

            throw new NotImplementedException("Too many items");
        }

        public HashedGridShape(IEnumerable<IEnumerable<T>> rowMetaData, IEnumerable<IEnumerable<T>> columnMetaData, IEnumerable<T> pageMetaData = null, int? columnDimensionCount = null, int? rowDimensionCount = null)
        {
            if (rowMetaData == null) { throw new ArgumentNullException(nameof(rowMetaData)); }
            if (columnMetaData == null) { throw new ArgumentNullException(nameof(columnMetaData)); }

            this.RowMetaData = rowMetaData.ToArray();
            this.ColumnMetaData = columnMetaData.ToArray();

            this.PageMetaData = pageMetaData ?? Enumerable.Empty<T>();

            // Header width is the longest member list; with no rows at all, or only empty ones, one
            // header cell is still kept.
            var largestRowMetaData = this.RowMetaData.Any() ? Math.Max(this.RowMetaData.Max(x => x.Count()), 1) : 1;
            var largestColumnMetaData = this.ColumnMetaData.Any() ? Math.Max(this.ColumnMetaData.Max(x => x.Count()), 1) : 1;

            // Example: three rows of two members and four columns of one member give
            // largestRowMetaData 2 and largestColumnMetaData 1. The row header then gets (0, 1, 2,
            // 3), the column header (2, 0, 4, 1), and the data area (2, 1, 4, 3).
            this.RowMetaDataRectangle = new ImmutableRectangle(0, largestColumnMetaData, largestRowMetaData, Math.Max(1, this.RowMetaData.Length));
            this.ColumnMetaDataRectangle = new ImmutableRectangle(largestRowMetaData, 0, Math.Max(1, this.ColumnMetaData.Length), largestColumnMetaData);

            // The two optional counts replace only the data area's extent; the header rectangles
            // and member lists stay as built.
            this.CellDataRectangle = new ImmutableRectangle(largestRowMetaData, largestColumnMetaData, columnDimensionCount ?? Math.Max(1, this.ColumnMetaData.Length),
                rowDimensionCount ?? Math.Max(1, this.RowMetaData.Length));

            this.RowCache = new ConcurrentDictionary<object, List<int>>();
            foreach (var (Row, Index) in this.RowMetaData.Select((row, index) => (row, index)))
            {
                var key = GetCacheKey(Row.ToArray());

                // Identical member lists share one key, so the list gathers all their indices:
                // rows [a], [b], [a] give (a) -> [0, 2] and (b) -> [1].
                this.RowCache.GetOrAdd(key, _ => new List<int>()).Add(Index);
            }

            this.ColCache = new ConcurrentDictionary<object, List<int>>();
            foreach (var (Col, Index) in this.ColumnMetaData.Select((col, index) => (col, index)))
            {
                var key = GetCacheKey(Col.ToArray());

                this.ColCache.GetOrAdd(key, _ => new List<int>()).Add(Index);
            }
        }

        public ImmutableRectangle RowMetaDataRectangle { get; }

        public ImmutableRectangle ColumnMetaDataRectangle { get; }

        public ImmutableRectangle CellDataRectangle { get; }

        public IEnumerable<(T, MetaDataPosition)> GetMetaData(ImmutableVector position)
        {
            // Position is relative to the data area; it is shifted by the data rectangle's offset
            // before the bounds check, and positions outside yield nothing.
            if (!this.CellDataRectangle.Contains(position + this.CellDataRectangle.Offset))
            {
                yield break;
            }

            // Row members come from entry Y and column members from entry X, followed by page
            // members; an axis with no entries contributes nothing.
            foreach (var rowDimension in this.RowMetaData.Any() ? this.RowMetaData[position.Y] : Enumerable.Empty<T>())
            {
                yield return (rowDimension, MetaDataPosition.Rows);
            }

            foreach (var colDimension in this.ColumnMetaData.Any() ? this.ColumnMetaData[position.X] : Enumerable.Empty<T>())
            {
                yield return (colDimension, MetaDataPosition.Columns);
            }

            foreach (var pageDimension in this.PageMetaData)
            {
                yield return (pageDimension, MetaDataPosition.Page);
            }
        }

        public IEnumerable<(T, MetaDataPosition)> GetMetaData(MetaDataPosition axis, ImmutableVector position)
        {
            // The page axis skips the bounds check, since page members do not depend on position.
            if (!this.CellDataRectangle.Contains(position + this.CellDataRectangle.Offset) && axis != MetaDataPosition.Page)
            {
                yield break;
            }

            switch (axis)
            {
                case MetaDataPosition.Page:
                    foreach (var pageDimension in this.PageMetaData)
                    {
                        yield return (pageDimension, MetaDataPosition.Page);
                    }
                    break;
                case MetaDataPosition.Rows:
                    foreach (var rowDimension in this.RowMetaData.Any() ? this.RowMetaData[position.Y] : Enumerable.Empty<T>())
                    {
                        yield return (rowDimension, MetaDataPosition.Rows);
                    }
                    break;
                case MetaDataPosition.Columns:
                    foreach (var colDimension in this.ColumnMetaData.Any() ? this.ColumnMetaData[position.X] : Enumerable.Empty<T>())
                    {
                        yield return (colDimension, MetaDataPosition.Columns);
                    }
                    break;
            }
        }

        public IEnumerable<ImmutableVector> GetPositions(IEnumerable<(T, MetaDataPosition)> metaData)
        {
            // As this is an iterator, these argument checks run only when enumeration starts, not
            // at the call.
            if (metaData == null) { throw new ArgumentNullException(nameof(metaData)); }
            if (!metaData.Any()) { throw new ArgumentException("Not enough metaData provided"); }

            //row
            var rowMetaData = metaData.Where(x => x.Item2 == MetaDataPosition.Rows).Select(x => x.Item1).Distinct().ToArray();
            // An axis with no members in the query defaults to index 0 alone.
            var rowIndexes = new List<int> { 0 };

            if (rowMetaData.Any())
            {
                var key = GetCacheKey(rowMetaData);
                // An unknown member combination on either axis ends the sequence with no
                // positions.
                if (!this.RowCache.ContainsKey(key)) { yield break; }
                rowIndexes = this.RowCache[key];
            }

            //col
            var colMetaData = metaData.Where(x => x.Item2 == MetaDataPosition.Columns).Select(x => x.Item1).Distinct().ToArray();
            var colIndexes = new List<int> { 0 };

            if (colMetaData.Any())
            {
                var key = GetCacheKey(colMetaData);
                if (!this.ColCache.ContainsKey(key)) { yield break; }
                colIndexes = this.ColCache[key];
            }

            // Every matching row is paired with every matching column, with the column index as X.
            // For rows (a) -> [0, 2] and columns matching [1], this yields (1, 0) and (1, 2).
            foreach (var rowIndex in rowIndexes)
            {
                foreach (var colIndex in colIndexes)
                {
                    yield return new ImmutableVector(colIndex, rowIndex);
                }
            }
        }
    }
}
