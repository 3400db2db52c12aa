/*
 * Removes rows and columns from a ViewDataTable by member id, and turns a view's page definitions
 * into ModelDimension lists. RemoveHiddenDimensions, RemoveTotals and RemoveNonNumeric each build
 * a set of ids and hand it to RemoveWhere. RemoveWhere matches data rows by their id cells and
 * data columns by their EntityLongId extended properties. It then prunes the DataTable, the
 * ViewDataValues and ViewFormatStrings arrays and the data counts together, so they stay aligned.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dorrilia.Office.BusinessLibrary.Data.Models;
using Dorrilia.Office.ClientLibrary.Data;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Data.Models.Formatting;

namespace Dorrilia.Office.AddIn.Helpers
{
    /// <summary>
    /// Trims a ViewDataTable built by ConnectionHelper.BuildViewDataTable: header rows first (one per column list), then the data rows;
    /// an id and a label column per row list, then the data columns (their member ids in "EntityLongId-*" extended properties).
    /// </summary>
    public static class QUATAVIOViewDataTableHelper
    {
        /// <summary>Drops the data rows and columns whose members are among the hidden ids (each entry one id).</summary>
        public static void RemoveHiddenDimensions(ViewDataTable table, IList<long[]> hiddenDimensions)
        {
            // Empty arrays add nothing. With no ids at all, the table is left untouched and
            // HiddenDimensions is not replaced.
            var hidden = new HashSet<long>(hiddenDimensions.SelectMany(ids => ids));
            if (hidden.Count == 0)
            {
                return;
            }
            var rows = RemoveWhere(table, hidden.Contains, hidden.Contains);
            // HiddenDimensions is replaced by a copy of the given list even when nothing matched.
            // The hidden counters add up across calls.
            table.HiddenDimensions = hiddenDimensions.ToList();
            table.NumberOfDataRowsHidden += rows.Item1;
            table.NumberOfDataColumnsHidden += rows.Item2;
        }

        /// <summary>Drops the rows and columns of aggregate (total) members.</summary>
        public static void RemoveTotals(ViewDataTable table, ViewDefinition viewDefinition, Dictionary<long, (Dimension, List<IDimensionMetaData>)> allDimensions)
        {
            // Collects aggregate member ids from every dimension. Unlike hidden removal, these
            // removals are not added to the hidden counters.
            var totals = new HashSet<long>(Members(allDimensions).OfType<DimensionMember>().Where(m => m.IsAggregate).Select(m => m.ID));
            RemoveWhere(table, totals.Contains, totals.Contains);
        }

        /// <summary>Drops the rows and columns of line items whose data type is not a number.</summary>
        public static void RemoveNonNumeric(ViewDataTable table, ViewDefinition viewDefinition, Dictionary<long, (Dimension, List<IDimensionMetaData>)> allDimensions)
        {
            // Line items with no data type are kept; only those whose type is set and is not
            // Number are removed.
            var nonNumeric = new HashSet<long>(Members(allDimensions).OfType<LineItem>().Where(m => m.DataType != null && m.DataType != DataType.Number).Select(m => m.ID));
            RemoveWhere(table, nonNumeric.Contains, nonNumeric.Contains);
        }

        /// <summary>The view's page dimensions with their allowed members; the default item is the selected member.</summary>
        public static IEnumerable<ModelDimension> PageDimensionsAsModelDimensions(this ViewDefinition.Page[] pages, Dictionary<long, (Dimension, List<IDimensionMetaData>)> allDimensions)
        {
            // A null page array yields nothing, and pages whose dimension is not in allDimensions
            // are skipped.
            foreach (var page in pages ?? new ViewDefinition.Page[0])
            {
                if (!allDimensions.TryGetValue(page.DimensionID, out var dimension))
                {
                    continue;
                }
                // A null or empty member list on the page means every member of the dimension is
                // listed. Each item shows the member's Label, or its Name when the Label is null.
                var allowed = page.DimensionMemberIDs ?? new long[0];
                yield return new ModelDimension
                {
                    Id = page.DimensionID,
                    Name = dimension.Item1?.Name,
                    DefaultItemId = page.SelectedDimensionMemberID,
                    ListItems = dimension.Item2.Where(m => allowed.Length == 0 || allowed.Contains(m.ID))
                        .Select(m => new ModelDimensionListItem { Key = m.ID, Value = m.Label ?? m.Name }).ToList()
                };
            }
        }

        private static IEnumerable<IDimensionMetaData> Members(Dictionary<long, (Dimension, List<IDimensionMetaData>)> allDimensions)
        {
            // Dimensions without a member list contribute nothing.
            return allDimensions.Values.Where(v => v.Item2 != null).SelectMany(v => v.Item2);
        }

        private static Tuple<int, int> RemoveWhere(ViewDataTable table, Func<long, bool> rowMatch, Func<long, bool> columnMatch)
        {
            var dt = table.DataTable;
            // The first max(NumberOfListsOnColumns, 1) rows are headers and are never removed, so
            // row 0 counts as a header even with no list on the columns.
            var headerRows = Math.Max(table.NumberOfListsOnColumns, 1);
            var idColumns = dt.Columns.Cast<DataColumn>().Where(c => c.ColumnName.StartsWith("RowLongEntityIds")).ToList();
            // Each row list has an id column and a label column, so the first idColumns.Count * 2
            // columns are skipped as non-data.
            var dataColumns = dt.Columns.Cast<DataColumn>().Skip(idColumns.Count * 2).ToList();
            // offset is the number of those leading columns, and they are always kept. For
            // example, 2 row lists make offset 4.
            var offset = dt.Columns.Count - dataColumns.Count;

            // A data row is dropped when any of its id cells parses as a long the predicate
            // matches; empty or unparsable cells never match.
            var keptRows = Enumerable.Range(0, dt.Rows.Count).Where(r => r < headerRows ||
                !idColumns.Any(c => long.TryParse(Convert.ToString(dt.Rows[r][c]), out var id) && rowMatch(id))).ToList();
            // A data column is dropped when any of its EntityLongId* extended properties holds a
            // matching id.
            var keptColumns = Enumerable.Range(0, dt.Columns.Count).Where(c => c < offset ||
                !dt.Columns[c].ExtendedProperties.Keys.Cast<string>().Where(k => k.StartsWith("EntityLongId")).Any(k => columnMatch(Convert.ToInt64(dt.Columns[c].ExtendedProperties[k])))).ToList();
            var removedRows = dt.Rows.Count - keptRows.Count;
            var removedColumns = dt.Columns.Count - keptColumns.Count;
            // When nothing matched, the table and its arrays are left exactly as they were.
            if (removedRows == 0 && removedColumns == 0)
            {
                return Tuple.Create(0, 0);
            }

            // The value and format arrays are cut with the same DataTable row and column indices,
            // before the DataTable itself changes.
            table.ViewDataValues = Keep(table.ViewDataValues, keptRows, keptColumns);
            table.ViewFormatStrings = Keep(table.ViewFormatStrings, keptRows, keptColumns);
            // Rows and then columns are removed from the end backward, so the indices still to be
            // checked do not shift.
            for (var r = dt.Rows.Count - 1; r >= 0; r--)
            {
                if (!keptRows.Contains(r)) dt.Rows.RemoveAt(r);
            }
            for (var c = dt.Columns.Count - 1; c >= 0; c--)
            {
                if (!keptColumns.Contains(c)) dt.Columns.RemoveAt(c);
            }
            // Header rows and id columns are never removed, so every removed row and column is a
            // data row or data column.
            table.NumberOfDataRows -= removedRows;
            table.NumberOfDataColumns -= removedColumns;
            return Tuple.Create(removedRows, removedColumns);
        }

        private static T[,] Keep<T>(T[,] values, IList<int> rows, IList<int> columns)
        {
            if (values == null)
            {
                return null;
            }
            // Copies into a rows.Count by columns.Count array. A kept index beyond the source's
            // bounds leaves default(T) instead of throwing. For example, keeping rows [0,2] and
            // column [1] of a 3x2 array gives a 2x1 array holding values[0,1] and values[2,1].
            var result = new T[rows.Count, columns.Count];
            for (var r = 0; r < rows.Count; r++)
            {
                for (var c = 0; c < columns.Count; c++)
                {
                    if (rows[r] < values.GetLength(0) && columns[c] < values.GetLength(1)) result[r, c] = values[rows[r], columns[c]];
                }
            }
            return result;
        }
    }
}
