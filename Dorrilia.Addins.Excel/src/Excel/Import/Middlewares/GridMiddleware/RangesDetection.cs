/*
 * Finds runs of adjacent sheet cells that share a property and turns each run into a RangeProperty
 * carrying a style, indent level, label values, format, cell values or a writable flag. Label-axis
 * methods scan row 1 across the columns, or column 1 down the rows. At each line not yet covered,
 * a Find…Group call tests that line with a reduce callback, the matching …EndCell method keeps
 * stepping forward while reduce returns non-null, and an apply callback finishes the range. The
 * covered lines go into a visited set so that no line is in two blocks. Body-cell methods pass the
 * same reduce/apply pair to RangeBlockWalker.FindGroups, and use GetRowColumnIndex with
 * caller-owned caches to map parsed label sets to indexes in the member lists and in apiValues.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Quatavio.Service.Client.BModel;
using Quatavio.Service.Client.BModel.DerivedFormats;
using Dorrilia.Addins.Excel.Import.Utils;
using Dorrilia.Addins.Excel.Import.Utils.Grid;
using Dorrilia.Addins.Excel.Import.Utils.Grid.Format;
using Dorrilia.Addins.Excel.Import.Utils.Grid.Ranges;

namespace Dorrilia.Addins.Excel.Import.Middlewares.GridMiddleware
{
    /// <summary>
    /// The class has no fields, so calls share no state. GetConflictRanges keeps its running
    /// offsets in locals captured by its lambdas, so those offsets live only for one call.
    /// </summary>
    public static class RangesDetection
    {
        /// <summary>
        /// Reduce callback for the label walkers. It receives the cell at the line's first
        /// position, the 1-based row or column number, the parsed label set of that line, and the
        /// accumulator from the previous accepted line, which is null for the first line. Returning
        /// null ends the block, or rejects the first line; any other value accepts the line and
        /// becomes the accumulator for the next one.
        /// </summary>
        public delegate object ReduceRowOrColumnsLabels(
            object cell,
            int rowOrColumn,
            MemberHashedValuesEnumerable labels,
            object accumulator);

        /// <summary>
        /// Returns ranges of column labels, containing the whole block with style name
        /// </summary>
        public static List<RangeProperty> GetColumnLineItemStyleRanges(
            object[,] visibleColumnLabelsValue,
            IList<MemberHashedValuesEnumerable> columnMembers,
            int columnHeight,
            List<LineItem> lineItems,
            int lineItemDimensionIndex, CancellationToken token)
        {
            // Walks row 1 from left to right. Each block is a run of adjacent columns whose label
            // set is a known column member and whose line item has the same non-null style. The
            // finished range covers every label row of those columns.
            var ranges = new List<RangeProperty>();
            // Holds Tuple<int> column numbers. Tuple has value equality, so
            // Contains(Tuple.Create(i)) finds a column added by an earlier block even though it is
            // a different instance.
            var visitedLines = new HashSet<object>();

            // Columns run from 1 to GetLength(1), so the array must have a lower bound of 1 in
            // both dimensions.
            var maxColumns = visibleColumnLabelsValue.GetLength(1);

            // iterate over row 1 columns
            for (var i = 1; i <= maxColumns; i++)
            {
                // A column already inside an earlier block is skipped, so blocks never overlap and
                // each block is reported from its leftmost column.
                if (!visitedLines.Contains(Tuple.Create(i)))
                {
                    // Reduce function wrapper to detect aggregation blocks
                    var range = FindColumnLabelGroup(visibleColumnLabelsValue, columnHeight, new Cell(1, i),
                        (cell, currentColumn, columnLabels, acc) =>
                        {
                            // Contains relies on the equality of MemberHashedValuesEnumerable. A
                            // column whose parsed labels match no member ends the block, or yields
                            // no block at all when it is the start column.
                            if (!columnMembers.Contains(columnLabels))
                            {
                                return null;
                            }

                            // lineItemDimensionIndex is the position of the line item within the
                            // column's label set, so this picks the label row that holds the line
                            // item name.
                            var lineItemValue = columnLabels.Members[lineItemDimensionIndex].Value;
                            // Find returns the first line item whose Name equals the label value.
                            // With no match, lineItem is null and the null-conditional check below
                            // rejects the column.
                            var lineItem = lineItems.Find(x => x.Name.Equals(lineItemValue));

                            if (lineItem?.Style == null)
                            {
                                return null;
                            }

                            var lineItemStyle = lineItem.Style;

                            // The first accepted column fixes the style for the whole block. It is
                            // wrapped in a Tuple<string> because a non-null accumulator is what
                            // signals acceptance.
                            acc = acc ?? Tuple.Create(lineItemStyle);
                            // Example: styles A, A, B in columns 1–3 give a block over columns
                            // 1–2. Column 3 is not marked, so the outer loop tries it again and it
                            // starts its own block.
                            if (!((Tuple<string>) acc).Item1.Equals(lineItemStyle))
                            {
                                return null;
                            }

                            return acc;
                        },
                        (range, acc) =>
                        {
                            // Checked once per finished block, so a cancellation surfaces as
                            // OperationCanceledException between blocks, not in the middle of a
                            // walk.
                            token.ThrowIfCancellationRequested();
                            // acc is the first column's accumulator. It equals the final one
                            // because this reduce returns the same tuple it received.
                            range.Style = ((Tuple<string>) acc).Item1;
                            // The walker reports the end cell in the start row. This stretches the
                            // range down over the label height: start row 1 and columnHeight 3
                            // give end row 3.
                            range.RangeEnd = new Cell(range.RangeStart.Row + columnHeight - 1,
                                range.RangeEnd.Column);
                            return range;
                        });

                    // Null means reduce rejected the start column itself.
                    if (range != null)
                    {
                        // Mark all columns in this block as visited
                        var rangeStart = range.RangeStart;
                        var rangeEnd = range.RangeEnd;
                        // Every column from start to end is marked, so the outer loop jumps past
                        // the whole block.
                        for (var column = rangeStart.Column; column <= rangeEnd.Column; column++)
                        {
                            visitedLines.Add(Tuple.Create(column));
                        }

                        // Ranges are appended in the left-to-right order of their start columns.
                        ranges.Add(range);
                    }
                }
            }

            return ranges;
        }

        /// <summary>
        /// Returns ranges of column labels that should be deleted, containing the whole
        /// block with empty range value
        /// </summary>
        public static List<RangeProperty> GetColumnToBeDeletedRanges(
            object[,] visibleColumnLabelsValue,
            IList<MemberHashedValuesEnumerable> columnMembers,
            IList<MemberHashedValuesEnumerable> columnToBeDeletedMembers,
            CancellationToken token)
        {
            // Same column walk as the style ranges. A block here is a run of adjacent columns
            // whose labels appear in columnToBeDeletedMembers. There is no apply step, so the
            // range carries no value and its end cell stays in row 1.
            var ranges = new List<RangeProperty>();
            var visitedLines = new HashSet<object>();

            var maxColumns = visibleColumnLabelsValue.GetLength(1);
            // maxRows is passed as the label height, so every row of the array is read as a label
            // row. The whole column must therefore equal a deleted member's label set.
            var maxRows = visibleColumnLabelsValue.GetLength(0);

            // iterate over row 1 columns
            for (var i = 1; i <= maxColumns; i++)
            {
                if (!visitedLines.Contains(Tuple.Create(i)))
                {
                    // Reduce function wrapper to detect aggregation blocks
                    var range = FindDeletedColumnGroup(visibleColumnLabelsValue, maxRows, new Cell(1, i),
                        (cell, currentColumn, columnLabels, acc) =>
                        {
                            // Only columns listed for deletion are accepted. The first column that
                            // is not listed ends the run.
                            if (!columnToBeDeletedMembers.Contains(columnLabels))
                            {
                                return null;
                            }

                            // The list of column numbers only keeps the accumulator non-null;
                            // FindDeletedColumnGroup uses just the start and end cells. The list
                            // is created on the first column and filled in place afterwards.
                            acc = acc ?? new List<Tuple<int>>();
                            ((List<Tuple<int>>) acc).Add(Tuple.Create(currentColumn));
                            return acc;
                        });

                    if (range != null)
                    {
                        // Mark all columns in this block as visited
                        var rangeStart = range.RangeStart;
                        var rangeEnd = range.RangeEnd;
                        for (var column = rangeStart.Column; column <= rangeEnd.Column; column++)
                        {
                            visitedLines.Add(Tuple.Create(column));
                        }

                        ranges.Add(range);
                    }
                }
            }

            return ranges;
        }

        /// <summary>
        /// Returns one range for deleted columns group,
        /// containing the whole block with empty range value
        /// </summary>
        public static RangeProperty FindDeletedColumnGroup(
            object[,] sheet,
            int columnLabelHeight,
            Cell startCell,
            ReduceRowOrColumnsLabels reduce)
        {
            // The value at the start cell is passed on to reduce, but the callers decide only from
            // the parsed labels.
            var go1 = sheet[startCell.Row, startCell.Column];

            var labels = GetColumnCellLabels(sheet, columnLabelHeight, startCell.Column);
            // The null accumulator tells reduce that this is the first line of a possible block.
            var go2 = reduce(go1, startCell.Column, labels, null);

            // A rejected start column produces no range, and the caller moves on to the next
            // column.
            if (go2 == null)
            {
                return null;
            }

            // Extends to the right from the start column while reduce keeps accepting. The end
            // cell stays in the start row.
            var rangeEnd = FindColumnLabelEndCell(sheet, columnLabelHeight, reduce, go2, startCell);

            // Unlike FindColumnLabelGroup there is no apply step, so the range is returned exactly
            // as the walk found it.
            return new RangeProperty(startCell, rangeEnd);
        }

        /// <summary>
        /// Returns ranges of row dimension groups including hierachy levels
        /// </summary>
        public static List<RangeProperty> GetRowDimensionAggregateRanges(
            object[,] visibleRowLabelsValue,
            IList<MemberHashedValuesEnumerable> rowMembers,
            int rowLabelWidth,
            int rowDimensionIndex,
            CancellationToken token)
        {
            // Walks column 1 from top to bottom. Adjacent rows whose member at rowDimensionIndex
            // is not a leaf are grouped, and each block becomes a one-column range in that
            // dimension's label column.
            var ranges = new List<RangeProperty>();
            var visitedLines = new HashSet<object>();

            var maxRows = visibleRowLabelsValue.GetLength(0);

            // iterate over column 1 rows
            for (var i = 1; i <= maxRows; i++)
            {
                if (!visitedLines.Contains(Tuple.Create(i)))
                {
                    // Reduce function wrapper to detect aggregation blocks
                    var range = FindRowLabelGroup(visibleRowLabelsValue, rowLabelWidth, new Cell(i, 1),
                        (cell, currentRow, rowLabels, acc) =>
                        {
                            // IndexOf also serves as the membership test. A result of -1 ends the
                            // block or rejects the start row.
                            var membersIndex = rowMembers.IndexOf(rowLabels);

                            if (membersIndex < 0)
                            {
                                return null;
                            }

                            // Members are taken from the rowMembers entry, not from the parsed
                            // labels. The parsed labels only carry Id, Name and Value, while Leaf
                            // comes from the stored member.
                            var dimensionMembers = rowMembers[membersIndex].Members;
                            // rowDimensionIndex selects the label column of the dimension being
                            // grouped, with 0 for the leftmost.
                            var dimensionMbr = dimensionMembers[rowDimensionIndex];
                            // A leaf member ends the block, so a run of parent rows stops at the
                            // first leaf row.
                            if (dimensionMbr.Leaf)
                            {
                                return null;
                            }

                            // Tuple.Create(true) only marks acceptance; this kind of block carries
                            // no data in its accumulator.
                            return acc ?? Tuple.Create(true);
                        },
                        (range, acc) =>
                        {
                            token.ThrowIfCancellationRequested();
                            // The walk starts in column 1. Shifting by rowDimensionIndex moves the
                            // range into that dimension's column: index 2 gives column 3.
                            range.RangeStart.Column = range.RangeStart.Column + rowDimensionIndex;
                            // The end cell moves to the same column, so the range is one column
                            // wide and spans the block's rows.
                            range.RangeEnd = new Cell(
                                range.RangeEnd.Row,
                                range.RangeStart.Column);
                            return range;
                        });

                    if (range != null)
                    {
                        // Mark all rows in this block as visited
                        var rangeStart = range.RangeStart;
                        var rangeEnd = range.RangeEnd;
                        // Rows are marked from the range bounds. The shift above changed only
                        // columns, so these are exactly the rows that were walked.
                        for (var row = rangeStart.Row; row <= rangeEnd.Row; row++)
                        {
                            visitedLines.Add(Tuple.Create(row));
                        }

                        ranges.Add(range);
                    }
                }
            }

            return ranges;
        }

        /// <summary>
        /// Returns ranges of column dimension groups including hierachy levels
        /// </summary>
        public static List<RangeProperty> GetColumnDimensionAggregateRanges(
            object[,] visibleColumnLabelsValue,
            IList<MemberHashedValuesEnumerable> columnMembers,
            int colLabelHeight,
            int columnDimensionIndex,
            CancellationToken token)
        {
            // Column counterpart of the row aggregate walk. Adjacent columns whose member at
            // columnDimensionIndex is not a leaf form a block, placed in that dimension's label
            // row.
            var ranges = new List<RangeProperty>();
            var visitedLines = new HashSet<object>();

            var maxColumns = visibleColumnLabelsValue.GetLength(1);

            // iterate over row 1 columns
            for (var i = 1; i <= maxColumns; i++)
            {
                if (!visitedLines.Contains(Tuple.Create(i)))
                {
                    // Reduce function wrapper to detect aggregation blocks
                    var range = FindColumnLabelGroup(visibleColumnLabelsValue, colLabelHeight, new Cell(1, i),
                        (cell, currentRow, rowLabels, acc) =>
                        {
                            // currentRow and rowLabels receive the column number and the column's
                            // label set from the column walker.
                            var membersIndex = columnMembers.IndexOf(rowLabels);

                            if (membersIndex < 0)
                            {
                                return null;
                            }

                            var dimensionMembers = columnMembers[membersIndex].Members;
                            // columnDimensionIndex picks the label row of the dimension being
                            // grouped.
                            var dimensionMbr = dimensionMembers[columnDimensionIndex];
                            if (dimensionMbr.Leaf)
                            {
                                return null;
                            }

                            // As with rows, the tuple only signals acceptance.
                            return acc ?? Tuple.Create(true);
                        },
                        (range, acc) =>
                        {
                            token.ThrowIfCancellationRequested();
                            // The start row is shifted down from row 1 by the dimension index:
                            // index 1 puts the range in row 2.
                            range.RangeStart.Row = range.RangeStart.Row + columnDimensionIndex;
                            // The end row gets the same shift, so the range is one row high across
                            // the block's columns.
                            range.RangeEnd = new Cell(
                                range.RangeEnd.Row + columnDimensionIndex,
                                range.RangeEnd.Column);
                            return range;
                        });

                    if (range != null)
                    {
                        // Mark all columns in this block as visited
                        var rangeStart = range.RangeStart;
                        var rangeEnd = range.RangeEnd;
                        // Only columns are marked; the row shift does not affect which columns the
                        // block covers.
                        for (var column = rangeStart.Column; column <= rangeEnd.Column; column++)
                        {
                            visitedLines.Add(Tuple.Create(column));
                        }

                        ranges.Add(range);
                    }
                }
            }

            return ranges;
        }

        /// <summary>
        /// Returns row labels ranges for hiarchy indent
        /// </summary>
        public static List<RangeProperty> GetRowDimensionHierachyIndentRanges(
            object[,] visibleRowLabelsValue,
            IList<MemberHashedValuesEnumerable> rowMembers,
            int rowLabelWidth,
            int rowDimensionIndex,
            CancellationToken token)
        {
            // Groups adjacent rows by the hierarchy depth of their member at rowDimensionIndex.
            // Each block is tagged with an IndentLevel and placed in that dimension's label
            // column.
            var ranges = new List<RangeProperty>();
            var visitedLines = new HashSet<object>();

            var maxRows = visibleRowLabelsValue.GetLength(0);

            // iterate over column 1 rows
            for (var i = 1; i <= maxRows; i++)
            {
                if (!visitedLines.Contains(Tuple.Create(i)))
                {
                    // Reduce function wrapper to detect aggregation blocks
                    var range = FindRowLabelGroup(visibleRowLabelsValue, rowLabelWidth, new Cell(i, 1),
                        (cell, currentRow, rowLabels, acc) =>
                        {
                            var membersIndex = rowMembers.IndexOf(rowLabels);

                            if (membersIndex < 0)
                            {
                                return null;
                            }

                            var dimensionMembers = rowMembers[membersIndex].Members;
                            var dimensionMbr = dimensionMembers[rowDimensionIndex];

                            // Depth is read from the stored member in rowMembers, since parsed
                            // sheet labels do not carry it.
                            var depth = dimensionMbr.Depth;

                            // For multi-dimension groups, we need show a maximum depth of 2 levels
                            if (rowLabelWidth > 1 && rowDimensionIndex < rowLabelWidth - 1 && depth > 1)
                            {
                                depth = 2;
                            }

                            var indentLevel = depth;

                            // The first row fixes the indent. A row with a different indent ends
                            // the block, so each block has one uniform indent level.
                            acc = acc ?? Tuple.Create(indentLevel);
                            // Equals on the int compares by value after boxing the argument, so
                            // equal depths match.
                            if (!((Tuple<int>) acc).Item1.Equals(indentLevel))
                            {
                                return null;
                            }

                            return acc;
                        },
                        (range, acc) =>
                        {
                            token.ThrowIfCancellationRequested();
                            // The block's indent comes from the first row's accumulator, which is
                            // the same for every row in the block.
                            range.IndentLevel = ((Tuple<int>) acc).Item1;
                            // The same column shift as the aggregate ranges moves the range into
                            // the dimension's label column.
                            range.RangeStart.Column = range.RangeStart.Column + rowDimensionIndex;
                            range.RangeEnd = new Cell(
                                range.RangeEnd.Row,
                                range.RangeStart.Column);
                            return range;
                        });

                    if (range != null)
                    {
                        // Mark all rows in this block as visited
                        var rangeStart = range.RangeStart;
                        var rangeEnd = range.RangeEnd;
                        for (var row = rangeStart.Row; row <= rangeEnd.Row; row++)
                        {
                            visitedLines.Add(Tuple.Create(row));
                        }

                        ranges.Add(range);
                    }
                }
            }

            return ranges;
        }

        /// <summary>
        /// Returns row labels ranges based on line items styles.
        /// </summary>
        public static List<RangeProperty> GetRowLineItemStyleRanges(
            object[,] visibleRowLabelsValue,
            IList<MemberHashedValuesEnumerable> rowMembers,
            int rowLabelWidth,
            List<LineItem> lineItems,
            int lineItemDimensionIndex, CancellationToken token)
        {
            // Row counterpart of GetColumnLineItemStyleRanges: runs of rows with the same non-null
            // line item style, widened across all row label columns.
            var ranges = new List<RangeProperty>();
            var visitedLines = new HashSet<object>();

            var maxRows = visibleRowLabelsValue.GetLength(0);

            // iterate over column 1 rows
            for (var i = 1; i <= maxRows; i++)
            {
                if (!visitedLines.Contains(Tuple.Create(i)))
                {
                    // Reduce function wrapper to detect aggregation blocks
                    var range = FindRowLabelGroup(visibleRowLabelsValue, rowLabelWidth, new Cell(i, 1),
                        (cell, currentRow, rowLabels, acc) =>
                        {
                            // Rows whose parsed labels are not a known member end the run.
                            if (!rowMembers.Contains(rowLabels))
                            {
                                return null;
                            }

                            // lineItemDimensionIndex selects the label column that holds the line
                            // item name.
                            var lineItemValue = rowLabels.Members[lineItemDimensionIndex].Value;
                            var lineItem = lineItems.Find(x => x.Name.Equals(lineItemValue));

                            if (lineItem?.Style == null)
                            {
                                return null;
                            }

                            var lineItemStyle = lineItem.Style;

                            // As in the column version, the first row's style fixes the block and
                            // a different style ends it.
                            acc = acc ?? Tuple.Create(lineItemStyle);
                            if (!((Tuple<string>) acc).Item1.Equals(lineItemStyle))
                            {
                                return null;
                            }

                            return acc;
                        },
                        (range, acc) =>
                        {
                            token.ThrowIfCancellationRequested();
                            range.Style = ((Tuple<string>) acc).Item1;
                            // Start column 1 and rowLabelWidth 2 give end column 2, so the style
                            // covers every label column of the block's rows.
                            range.RangeEnd = new Cell(range.RangeEnd.Row, range.RangeStart.Column + rowLabelWidth - 1);
                            return range;
                        });

                    if (range != null)
                    {
                        // Mark all rows in this block as visited
                        var rangeStart = range.RangeStart;
                        var rangeEnd = range.RangeEnd;
                        for (var row = rangeStart.Row; row <= rangeEnd.Row; row++)
                        {
                            visitedLines.Add(Tuple.Create(row));
                        }

                        ranges.Add(range);
                    }
                }
            }

            return ranges;
        }

        /// <summary>
        /// Returns ranges of row labels that should be deleted, containing the whole
        /// block with empty range value
        /// </summary>
        public static List<RangeProperty> GetRowToBeDeletedRanges(
            object[,] visibleRowLabelsValue,
            IList<MemberHashedValuesEnumerable> rowMembers,
            IList<MemberHashedValuesEnumerable> rowToBeDeletedMembers,
            CancellationToken token)
        {
            // Row counterpart of GetColumnToBeDeletedRanges: runs of rows whose labels appear in
            // rowToBeDeletedMembers, with the end cell left in column 1.
            var ranges = new List<RangeProperty>();
            var visitedLines = new HashSet<object>();

            var maxRows = visibleRowLabelsValue.GetLength(0);
            // maxColumns is passed as the label width, so every column of the array is read as a
            // label column of the row.
            var maxColumns = visibleRowLabelsValue.GetLength(1);

            // iterate over column 1 rows
            for (var i = 1; i <= maxRows; i++)
            {
                if (!visitedLines.Contains(Tuple.Create(i)))
                {
                    // Reduce function wrapper to detect aggregation blocks
                    var range = FindDeletedRowGroup(visibleRowLabelsValue, maxColumns, new Cell(i, 1),
                        (cell, currentRow, rowLabels, acc) =>
                        {
                            if (!rowToBeDeletedMembers.Contains(rowLabels))
                            {
                                return null;
                            }

                            // The row numbers only keep the accumulator non-null;
                            // FindDeletedRowGroup returns just the start and end cells.
                            acc = acc ?? new List<Tuple<int>>();
                            ((List<Tuple<int>>) acc).Add(Tuple.Create(currentRow));
                            return acc;
                        });

                    if (range != null)
                    {
                        // Mark all rows in this block as visited
                        var rangeStart = range.RangeStart;
                        var rangeEnd = range.RangeEnd;
                        for (var row = rangeStart.Row; row <= rangeEnd.Row; row++)
                        {
                            visitedLines.Add(Tuple.Create(row));
                        }

                        ranges.Add(range);
                    }
                }
            }

            return ranges;
        }

        /// <summary>
        /// Returns one range for deleted rows group,
        /// containing the whole block with empty range value
        /// </summary>
        public static RangeProperty FindDeletedRowGroup(
            object[,] sheet,
            int rowLabelWidth,
            Cell startCell,
            ReduceRowOrColumnsLabels reduce)
        {
            // Same shape as FindDeletedColumnGroup with the axes swapped, and without an apply
            // step.
            var go1 = sheet[startCell.Row, startCell.Column];

            var labels = GetRowCellLabels(sheet, rowLabelWidth, startCell.Row);
            var go2 = reduce(go1, startCell.Row, labels, null);

            if (go2 == null)
            {
                return null;
            }

            // Extends downward while reduce accepts; the end cell is reported in column 1.
            var rangeEnd = FindRowLabelEndCell(sheet, rowLabelWidth, reduce, go2, startCell);

            return new RangeProperty(startCell, rangeEnd);
        }

        /// <summary>
        /// Gets column dimension labels ranges with their values
        /// </summary>
        public static List<RangeProperty> GetColumnLabelsRanges(
            object[,] visibleColumnLabelsValue,
            IList<MemberHashedValuesEnumerable> columnMembers,
            int columnHeight,
            CellProperty[,] apiValues,
            CancellationToken token)
        {
            // Adjacent columns whose label sets are known members form one block. Apply then
            // copies their label values from apiValues into range.Value, so each block carries the
            // labels it spans.
            var ranges = new List<RangeProperty>();
            var visitedLines = new HashSet<object>();

            var maxColumns = visibleColumnLabelsValue.GetLength(1);

            // iterate over row 1 columns
            for (var i = 1; i <= maxColumns; i++)
            {
                if (!visitedLines.Contains(Tuple.Create(i)))
                {
                    // Reduce function wrapper to detect aggregation blocks
                    var range = FindColumnLabelGroup(visibleColumnLabelsValue, columnHeight, new Cell(1, i),
                        (cell, currentRow, columnLabels, acc) =>
                        {
                            if (!columnMembers.Contains(columnLabels))
                            {
                                return null;
                            }

                            // The list is created on the first column and filled in place for
                            // every accepted column. That is how apply sees every entry, even
                            // though it receives the first column's accumulator.
                            acc = acc ?? new List<Tuple<int>>();
                            // Each column's index in columnMembers is appended in walk order, so
                            // entry k belongs to the k-th column of the block.
                            var membersIndex = columnMembers.IndexOf(columnLabels);
                            ((List<Tuple<int>>) acc).Add(Tuple.Create(membersIndex));
                            return acc;
                        },
                        (range, acc) =>
                        {
                            token.ThrowIfCancellationRequested();

                            // Columns 4 to 6 give blockWidth 3, which matches the number of
                            // entries in acc.
                            var blockWidth = range.RangeEnd.Column - range.RangeStart.Column + 1;
                            range.Value = new object[columnHeight, blockWidth];
                            for (var j = 0; j < columnHeight; j++)
                            {
                                for (var k = 0; k < blockWidth; k++)
                                {
                                    var membersIndex = ((List<Tuple<int>>) acc)[k];
                                    // apiValues is read with the label row j first and the member
                                    // index second. Its first columnHeight rows must therefore
                                    // hold the column labels of every member.
                                    var value = apiValues[j, membersIndex.Item1].Value;
                                    range.Value[j, k] = value;
                                }
                            }

                            // The end cell is stretched over the label height, so the range
                            // matches the size of range.Value.
                            range.RangeEnd = new Cell(range.RangeStart.Row + columnHeight - 1,
                                range.RangeEnd.Column);
                            return range;
                        });

                    if (range != null)
                    {
                        // Mark all columns in this block as visited
                        var rangeStart = range.RangeStart;
                        var rangeEnd = range.RangeEnd;
                        for (var column = rangeStart.Column; column <= rangeEnd.Column; column++)
                        {
                            visitedLines.Add(Tuple.Create(column));
                        }

                        ranges.Add(range);
                    }
                }
            }

            return ranges;
        }


        /// <summary>
        /// Finds a label dimension block starting on the given columnn
        /// </summary>
        public static RangeProperty FindColumnLabelGroup(
            object[,] sheet,
            int columnLabelHeight,
            Cell startCell,
            ReduceRowOrColumnsLabels reduce,
            RangeBlockWalker.Apply apply)
        {
            // Generic entry for column blocks. Test the start column, walk right, then let apply
            // shape the range.
            var go1 = sheet[startCell.Row, startCell.Column];

            var labels = GetColumnCellLabels(sheet, columnLabelHeight, startCell.Column);
            // The null accumulator marks the start column.
            var go2 = reduce(go1, startCell.Column, labels, null);

            if (go2 == null)
            {
                return null;
            }

            // The walk reuses the same reduce, so each later column is judged against the block's
            // first accumulator.
            var rangeEnd = FindColumnLabelEndCell(sheet, columnLabelHeight, reduce, go2, startCell);

            // apply receives the accumulator from the first line. List accumulators are filled in
            // place during the walk and tuple accumulators never change, so in both cases apply
            // sees the block's complete data.
            return apply(new RangeProperty(startCell, rangeEnd), go2);
        }

        /// <summary>
        /// Finds the last column label cell of the dimension block
        /// </summary>
        public static Cell FindColumnLabelEndCell(
            object[,] sheet,
            int columnLabelHeight,
            ReduceRowOrColumnsLabels reduce,
            object accumulator,
            Cell startCell,
            Cell current = null)
        {
            // Without a current cell the walk starts from startCell. A caller can pass current to
            // resume from a later column.
            current = current ?? startCell;

            var stop = false;
            var maxColumns = sheet.GetLength(1);
            while (!stop)
            {
                // Every probe reads the start row, so only the column number changes along the
                // walk.
                var topCellRow = startCell.Row;
                var nextColumn = current.Column + 1;

                // Is next cell on width grid ?
                if (nextColumn <= maxColumns)
                {
                    var nextBottomCell = sheet[topCellRow, nextColumn];

                    var nextLabels =
                        GetColumnCellLabels(sheet, columnLabelHeight, nextColumn);
                    // The accumulator accepted so far is passed in, letting reduce compare each
                    // column with the block.
                    var result = reduce(nextBottomCell, nextColumn, nextLabels, accumulator);
                    if (result != null)
                    {
                        // A non-null result becomes the new accumulator and the column joins the
                        // block.
                        accumulator = result;
                        current = new Cell(topCellRow, nextColumn);
                        continue;
                    }
                }

                // no column found
                stop = true;
            }

            // Returns startCell itself when the very next column is rejected or lies beyond the
            // array.
            return current;
        }

        /// <summary>
        /// Gets the column labels for the specified cell.
        /// </summary>
        /// <returns>The column cell labels.</returns>
        /// <param name="sheet">Sheet.</param>
        /// <param name="columnLabelHeight">Column label height.</param>
        /// <param name="column">Column.</param>
        public static MemberHashedValuesEnumerable GetColumnCellLabels(
            object[,] sheet,
            int columnLabelHeight,
            int column)
        {
            var members = new List<DimensionMember>();
            // Reads rows 1 to columnLabelHeight of the column, top to bottom, so the order of the
            // label set matches the label rows.
            for (var i = 0; i < columnLabelHeight; i++)
            {
                // ToString is called directly, so each label cell read here must be non-null.
                // GetRowCellLabels uses ?. instead.
                var cell = sheet[i + 1, column].ToString();
                members.Add(GetDimensionMember(cell));
            }

            // List Contains and IndexOf compare this set with the member lists through its Equals.
            return new MemberHashedValuesEnumerable(members);
        }

        /// <summary>
        /// Gets the dimension member.
        /// </summary>
        /// <returns>The dimension member.</returns>
        /// <param name="cellValue">Cell value.</param>
        private static DimensionMember GetDimensionMember(string cellValue)
        {
            // SerializerHelper decides whether the text is a parsable cell and supplies its id and
            // name.
            var parsed = SerializerHelper.TryParseDorriliaCell(cellValue, out var id, out var name);

            // An unparsable cell becomes an empty member, so the set still has one entry per label
            // position. Name is copied into Value, which the line item lookups compare with
            // LineItem.Name.
            return !parsed 
                ? new DimensionMember() 
                : new DimensionMember { Id = id, Name = name, Value = name };
        }

        /// <summary>
        /// Finds the groups of cells that are writable.
        /// </summary>
        /// <returns>The writable block result.</returns>
        /// <param name="visibleValue">Sheet values</param>
        /// <param name="rowMembers">All row members</param>
        /// <param name="rowWidth">Row label width</param>
        /// <param name="columnMembers">All column members</param>
        /// <param name="columnHeight">Column label height</param>
        /// <param name="apiValues">API cell values</param>
        /// <param name="rowIndexesCache">Cache instance for row members indices</param>
        /// <param name="columnIndexesCache">Cache instance for column members indices</param>
        public static List<RangeProperty> GetWritableRanges(
            object[,] visibleValue,
            IList<MemberHashedValuesEnumerable> rowMembers,
            int rowWidth,
            IList<MemberHashedValuesEnumerable> columnMembers,
            int columnHeight,
            CellProperty[,] apiValues, ConcurrentDictionary<MemberHashedValuesEnumerable, int> rowIndexesCache,
            ConcurrentDictionary<MemberHashedValuesEnumerable, int> columnIndexesCache, CancellationToken token)
        {
            // A null snapshot returns an empty list without calling the walker.
            if (visibleValue != null)
            {
                // FindGroups hands each cell its row and column label sets as a tuple, plus a flag
                // for a new row. This reduce accepts only cells that map to known members and are
                // writable.
                return RangeBlockWalker.FindGroups(
                    visibleValue,
                    rowWidth,
                    columnHeight,
                    (cell, labels, acc, newVisitedRow) =>
                    {
                        token.ThrowIfCancellationRequested();
                        var rowMemberValues = labels.Item1;
                        var columnMemberValues = labels.Item2;

                        // A cell with no row or no column labels ends or rejects a block.
                        if (!rowMemberValues.Any() || !columnMemberValues.Any())
                        {
                            // when row or column labels don't exist skip cells
                            return null;
                        }

                        // Indexes come through the caches, so each label set is searched in its
                        // list at most once per cache.
                        var rowMembersIndex = GetRowColumnIndex(rowMembers, rowMemberValues, rowIndexesCache);
                        var columnMemberIndex = GetRowColumnIndex(columnMembers, columnMemberValues, columnIndexesCache);

                        if (rowMembersIndex < 0 || columnMemberIndex < 0)
                        {
                            return null;
                        }

                        // apiValues is indexed by row member index, then column member index.
                        if (!apiValues[rowMembersIndex, columnMemberIndex].Writable)
                        {
                            return null;
                        }

                        // Only acceptance matters here; the first cell's index pair is kept but
                        // apply does not read it.
                        return acc ?? Tuple.Create(rowMembersIndex, columnMemberIndex);
                    },
                    (range, acc) =>
                    {
                        token.ThrowIfCancellationRequested();
                        // Every range returned by this walk is marked writable.
                        range.Writable = true;
                        return range;
                    });
            }

            return new List<RangeProperty>();
        }

        /// <summary>
        /// Gets the format ranges for given block ranges
        /// </summary>
        /// <param name="visibleValue">Visible sheet data</param>
        /// <param name="rowMembers">List of row dimension members</param>
        /// <param name="onlyTheseRowMembers">Filtered row dimension members (optional)</param>
        /// <param name="rowWidth">Row label width</param>
        /// <param name="columnMembers">List of column dimension members</param>
        /// <param name="onlyTheseColumnMembers">Filtered column dimension members (optional)</param>
        /// <param name="columnHeight">Column label height</param>
        /// <param name="apiValues">Array of grid cells values</param>
        /// <param name="rowIndexesCache">Cache instance for row members indices</param>
        /// <param name="columnIndexesCache">Cache instance for column members indices</param>
        /// <param name="token">Cancellation Token for sheet operations</param>
        public static List<RangeProperty> GetFormatRanges(
            object[,] visibleValue,
            IList<MemberHashedValuesEnumerable> rowMembers,
            IList<MemberHashedValuesEnumerable> onlyTheseRowMembers,
            int rowWidth,
            IList<MemberHashedValuesEnumerable> columnMembers,
            IList<MemberHashedValuesEnumerable> onlyTheseColumnMembers,
            int columnHeight,
            CellProperty[,] apiValues, ConcurrentDictionary<MemberHashedValuesEnumerable, int> rowIndexesCache,
            ConcurrentDictionary<MemberHashedValuesEnumerable, int> columnIndexesCache, CancellationToken token)
        {
            // A null snapshot returns an empty list.
            if (visibleValue != null)
            {
                // Groups cells whose API format matches the first cell of the block. For
                // text-specific formats the value must match as well.
                return RangeBlockWalker.FindGroups(
                    visibleValue,
                    rowWidth,
                    columnHeight,
                    (cell, labels, acc, newVisitedRow) =>
                    {
                        token.ThrowIfCancellationRequested();
                        var rowMemberValues = labels.Item1;
                        var columnMemberValues = labels.Item2;

                        // Cells lacking labels on either axis are skipped.
                        if (!rowMemberValues.Any() || !columnMemberValues.Any())
                        {
                            // when row or column labels don't exist skip cells
                            return null;
                        }

                        // Member indexes must be found on both axes before apiValues can be read.
                        var rowMemberIndex = GetRowColumnIndex(rowMembers, rowMemberValues, rowIndexesCache);
                        var columnMemberIndex = GetRowColumnIndex(columnMembers, columnMemberValues, columnIndexesCache);

                        if (rowMemberIndex < 0 || columnMemberIndex < 0)
                        {
                            return null;
                        }

                        // With both filters empty, every mapped cell passes. Otherwise a cell
                        // passes when its row labels are in the row filter or its column labels
                        // are in the column filter.
                        if (onlyTheseRowMembers.Any() || onlyTheseColumnMembers.Any())
                        {
                            if (!onlyTheseRowMembers.Contains(rowMemberValues) &&
                                !onlyTheseColumnMembers.Contains(columnMemberValues))
                            {
                                return null;
                            }
                        }

                        // The API cell for this sheet position supplies type, format string and
                        // value.
                        var cp = apiValues[rowMemberIndex, columnMemberIndex];

                        // The first cell fixes the block's derived format, format string and
                        // value, and later cells are compared against them.
                        acc = acc ?? Tuple.Create(cp.Type.GetDerivedFormat(), cp.Format, cp.Value);
                        var assembledFormat = (Tuple<DerivedFormat, string, object>) acc;

                        // For text-specific formats the value is part of what is shown, so cells
                        // must share the value too. Item3 and cp.Value are typed object, so !=
                        // compares references.
                        if (FormattingHelper.IsTextSpecificFormat(assembledFormat.Item1))
                        {
                            if (assembledFormat.Item2 != cp.Format || assembledFormat.Item3 != cp.Value)
                            {
                                return null;
                            }

                            return acc;
                        }

                        // Item2 and cp.Format are strings, so this comparison is by content.
                        if (assembledFormat.Item2 != cp.Format)
                        {
                            return null;
                        }

                        return acc;
                    },
                    (range, acc) =>
                    {
                        token.ThrowIfCancellationRequested();
                        var assembledFormat = (Tuple<DerivedFormat, string, object>) acc;
                        // Type receives the derived format computed from the first cell's type.
                        range.Type = assembledFormat.Item1;
                        range.Format = assembledFormat.Item2;
                        // The value is stored as a 1×1 array holding the first cell's value.
                        range.Value = new[,] {{assembledFormat.Item3}};
                        return range;
                    });
            }

            return new List<RangeProperty>();
        }

        /// <summary>
        /// Gets the value ranges for given block ranges
        /// </summary>
        /// <param name="visibleValue">Visible sheet data</param>
        /// <param name="visibleFormula">Visible sheet formula</param>
        /// <param name="rowMembers">List of row dimension members</param>
        /// <param name="rowWidth">Row label width</param>
        /// <param name="columnMembers">List of column dimension members</param>
        /// <param name="columnHeight">Column label height</param>
        /// <param name="apiValues">Array of grid cells values</param>
        /// <param name="rowIndexesCache">Cache instance for row members indices</param>
        /// <param name="columnIndexesCache">Cache instance for column members indices</param>
        /// <param name="token">Cancellation Token for sheet operations</param>
        /// <param name="conflictRanges">Blocks to exclude from ranges</param>
        public static List<RangeProperty> GetValueRanges(
            object[,] visibleValue,
            object[,] visibleFormula,
            IList<MemberHashedValuesEnumerable> rowMembers,
            int rowWidth,
            IList<MemberHashedValuesEnumerable> columnMembers,
            int columnHeight,
            CellProperty[,] apiValues,
            ConcurrentDictionary<MemberHashedValuesEnumerable,
                int> rowIndexesCache,
            ConcurrentDictionary<MemberHashedValuesEnumerable, int> columnIndexesCache,
            CancellationToken token,
            List<RangeProperty> conflictRanges = null)
        {
            // A null snapshot returns an empty list.
            if (visibleValue != null)
            {
                // Groups mapped cells into blocks and fills each block with its API values, with
                // sheet formulas taking precedence where present.
                return RangeBlockWalker.FindGroups(
                    visibleValue,
                    rowWidth,
                    columnHeight,
                    (cell, labels, acc, newVisitedRow) =>
                    {
                        token.ThrowIfCancellationRequested();
                        var rowMemberValues = labels.Item1;
                        var columnMemberValues = labels.Item2;

                        if (!rowMemberValues.Any() || !columnMemberValues.Any())
                        {
                            // when row or column labels don't exist skip cell
                            return null;
                        }

                        // Row and column indexes address apiValues directly.
                        var rowIndex = GetRowColumnIndex(rowMembers, rowMemberValues, rowIndexesCache);
                        var columnIndex = GetRowColumnIndex(columnMembers, columnMemberValues, columnIndexesCache);

                        if (rowIndex < 0 || columnIndex < 0)
                        {
                            return null;
                        }
                        
                        // Member indexes are 0-based and come after the label area, so adding the
                        // label size plus 1 gives the 1-based sheet position. With columnHeight 2,
                        // row index 0 maps to sheet row 3. Cells inside any conflict range are
                        // left out.
                        if (conflictRanges != null && conflictRanges.Exists(r => r.IsInRange(
                            rowIndex + columnHeight + 1,
                            columnIndex + rowWidth + 1)))
                        {
                            return null;
                        }

                        // Index pairs are appended in the order the walker accepts cells, and
                        // apply reads them back in row-major order.
                        acc = acc ?? new List<Tuple<int, int>>();
                        ((List<Tuple<int, int>>) acc).Add(Tuple.Create(rowIndex, columnIndex));

                        return acc;
                    },
                    (range, acc) =>
                    {
                        token.ThrowIfCancellationRequested();
                        var blockHeight = range.RangeEnd.Row - range.RangeStart.Row + 1;
                        var blockWidth = range.RangeEnd.Column - range.RangeStart.Column + 1;
                        // range.Value has the block's exact size, one entry per accepted cell.
                        range.Value = new object[blockHeight, blockWidth];
                        for (var i = 0; i < blockHeight; i++)
                        {
                            for (var j = 0; j < blockWidth; j++)
                            {
                                // This is the row-major position in the accumulator: in a block 3
                                // columns wide, cell (1, 2) is entry 1*3+2 = 5.
                                var rowIndex = i * blockWidth + j;
                                var rowColumnIndex = ((List<Tuple<int, int>>) acc)[rowIndex];
                                // The API value is the default for the cell.
                                var value = apiValues[rowColumnIndex.Item1, rowColumnIndex.Item2].Value;

                                // visibleFormula uses sheet coordinates, so the offset from
                                // RangeStart picks the same cell. A non-null formula replaces the
                                // API value.
                                var formula = visibleFormula?[range.RangeStart.Row + i, range.RangeStart.Column + j];
                                if (formula != null)
                                {
                                    value = formula;
                                }

                                range.Value[i, j] = value;
                            }
                        }

                        return range;
                    });
            }

            return new List<RangeProperty>();
        }

        /// <summary>
        /// Get list index for specified row column dimension members
        /// </summary>
        /// <param name="allMembers">List of all members on the axis</param>
        /// <param name="values">Member values to search index</param>
        /// <param name="cachedIndexes">Cache to fetch already cached indices</param>
        public static int GetRowColumnIndex(
            IList<MemberHashedValuesEnumerable> allMembers,
            MemberHashedValuesEnumerable values,
            ConcurrentDictionary<MemberHashedValuesEnumerable, int> cachedIndexes)
        {
            // attempt to return cached value, otherwise index returned will be used
            if (cachedIndexes.TryGetValue(values, out int memberIndex))
            {
                // A cached -1 is returned as well, so callers still see a miss.
                return memberIndex;
            }

            // Misses are cached as -1 too, so a label set missing from the list is not searched
            // for again.
            memberIndex = allMembers.IndexOf(values);
            // The cache maps label sets to positions in one particular list, so each list needs
            // its own cache. GetConflictRanges keeps separate dictionaries for this reason.
            cachedIndexes[values] = memberIndex;
            return memberIndex;
        }

        /// <summary>
        /// Gets row dimension labels ranges with their values
        /// </summary>
        public static List<RangeProperty> GetRowLabelsRanges(
            object[,] visibleRowLabelsValue,
            IList<MemberHashedValuesEnumerable> rowMembers,
            int rowLabelWidth,
            CellProperty[,] apiValues,
            CancellationToken token)
        {
            // Row counterpart of GetColumnLabelsRanges. Adjacent rows with known label sets form
            // one block, and apply copies their label values from apiValues.
            var ranges = new List<RangeProperty>();
            var visitedLines = new HashSet<object>();

            var maxRows = visibleRowLabelsValue.GetLength(0);

            // iterate over column 1 rows
            for (var i = 1; i <= maxRows; i++)
            {
                if (!visitedLines.Contains(Tuple.Create(i)))
                {
                    // Reduce function wrapper to detect aggregation blocks
                    var range = FindRowLabelGroup(visibleRowLabelsValue, rowLabelWidth, new Cell(i, 1),
                        (cell, currentRow, rowLabels, acc) =>
                        {
                            if (!rowMembers.Contains(rowLabels))
                            {
                                return null;
                            }

                            // The list is filled in place with one member index per accepted row,
                            // in walk order.
                            acc = acc ?? new List<Tuple<int>>();
                            var membersIndex = rowMembers.IndexOf(rowLabels);
                            ((List<Tuple<int>>) acc).Add(Tuple.Create(membersIndex));
                            return acc;
                        },
                        (range, acc) =>
                        {
                            token.ThrowIfCancellationRequested();
                            var blockHeight = range.RangeEnd.Row - range.RangeStart.Row + 1;
                            // Value is blockHeight × rowLabelWidth: one row per sheet row and one
                            // column per label column.
                            range.Value = new object[blockHeight, rowLabelWidth];
                            for (var j = 0; j < blockHeight; j++)
                            {
                                // Entry j belongs to the j-th row of the block.
                                var membersIndex = ((List<Tuple<int>>) acc)[j];
                                for (var k = 0; k < rowLabelWidth; k++)
                                {
                                    // apiValues is read with the member index first and the label
                                    // column second, the transpose of GetColumnLabelsRanges.
                                    var value = apiValues[membersIndex.Item1, k].Value;
                                    range.Value[j, k] = value;
                                }
                            }

                            // The end cell is widened over all label columns to match the size of
                            // range.Value.
                            range.RangeEnd = new Cell(range.RangeEnd.Row, range.RangeStart.Column + rowLabelWidth - 1);
                            return range;
                        });

                    if (range != null)
                    {
                        // Mark all rows in this block as visited
                        var rangeStart = range.RangeStart;
                        var rangeEnd = range.RangeEnd;
                        for (var row = rangeStart.Row; row <= rangeEnd.Row; row++)
                        {
                            visitedLines.Add(Tuple.Create(row));
                        }

                        ranges.Add(range);
                    }
                }
            }

            return ranges;
        }

        /// <summary>
        /// Finds label dimension block starting on the given row
        /// </summary>
        public static RangeProperty FindRowLabelGroup(
            object[,] sheet,
            int rowLabelWidth,
            Cell startCell,
            ReduceRowOrColumnsLabels reduce,
            RangeBlockWalker.Apply apply)
        {
            // Generic entry for row blocks. Test the start row, walk down, then let apply shape
            // the range.
            var go1 = sheet[startCell.Row, startCell.Column];

            var labels = GetRowCellLabels(sheet, rowLabelWidth, startCell.Row);
            // The null accumulator marks the start row.
            var go2 = reduce(go1, startCell.Row, labels, null);

            if (go2 == null)
            {
                return null;
            }
            
            // Each later row is judged against the block's first accumulator.
            var rangeEnd = FindRowLabelEndCell(sheet, rowLabelWidth, reduce, go2, startCell);

            // apply gets the first row's accumulator, which list-based callers have filled in
            // place during the walk.
            return apply(new RangeProperty(startCell, rangeEnd), go2);
        }

        /// <summary>
        /// Gets the row labels for the specified cell.
        /// </summary>
        /// <returns>The row cell labels.</returns>
        /// <param name="sheet">Sheet.</param>
        /// <param name="rowLabelWidth">Row label width.</param>
        /// <param name="row">Row.</param>
        public static MemberHashedValuesEnumerable GetRowCellLabels(
            object[,] sheet,
            int rowLabelWidth,
            int row)
        {
            var members = new List<DimensionMember>();
            // Reads columns 1 to rowLabelWidth of the row, left to right, so the order of the set
            // matches the label columns.
            for (var i = 0; i < rowLabelWidth; i++)
            {
                // A null cell gives a null string to the parser instead of failing at ToString.
                var cell = sheet[row, i + 1]?.ToString();
                members.Add(GetDimensionMember(cell));
            }

            return new MemberHashedValuesEnumerable(members);
        }

        /// <summary>
        /// Finds the last row label cell of the dimension block
        /// </summary>
        public static Cell FindRowLabelEndCell(
            object[,] sheet,
            int rowWidth,
            ReduceRowOrColumnsLabels reduce,
            object accumulator,
            Cell startCell,
            Cell current = null)
        {
            // Without a current cell the walk starts from startCell.
            current = current ?? startCell;

            var stop = false;
            while (!stop)
            {
                var nextRow = current.Row + 1;
                // Every probe reads the start column, so only the row number changes.
                var leftCellColumn = startCell.Column;

                // Is next cell on width grid ?
                if (nextRow <= sheet.GetLength(0))
                {
                    var nextLeftCell = sheet[nextRow, leftCellColumn];
                    // The next row's full label set is parsed for reduce to test.
                    var nextLabels = GetRowCellLabels(sheet, rowWidth, nextRow);
                    var result = reduce(nextLeftCell, nextRow, nextLabels, accumulator);
                    if (result != null)
                    {
                        accumulator = result;
                        // The end cell is recorded in column 1, not startCell.Column. Every caller
                        // here starts in column 1.
                        current = new Cell(nextRow, 1);
                        continue;
                    }
                }

                // no row found
                stop = true;
            }

            // Returns startCell itself when the very next row is rejected or lies beyond the
            // array.
            return current;
        }

        /// <summary>
        /// Gets block ranges containing conflicts between server side and client side.
        /// Performs evaluation to detect conflict ranges, which excludes given sheet values
        /// </summary>
        /// <param name="visibleValue">Two dimension array containing sheet cells values</param>
        /// <param name="rowMembers">All row available members</param>
        /// <param name="rowWidth">Row label width</param>
        /// <param name="columnMembers">All column available members</param>
        /// <param name="columnHeight">Column label height</param>
        /// <param name="connWorker">Instance containing deleted and new members</param>
        /// <param name="apiValues">Two dimension array containing cell values from API</param>
        /// <param name="token">Cancellation token to stop ranges iteration</param>
        public static List<RangeProperty> GetConflictRanges(
            object[,] visibleValue,
            IList<MemberHashedValuesEnumerable> rowMembers,
            int rowWidth,
            IList<MemberHashedValuesEnumerable> columnMembers,
            int columnHeight,
            ConnectionWorker connWorker,
            CellProperty[,] apiValues,
            CancellationToken token)
        {
            // These four label lists come from the connection worker. All of them are used only
            // through Contains or IndexOf.
            var newRowLabels = connWorker.NewRowLabels;
            var newColumnLabels = connWorker.NewColumnLabels;
            var deletedRowLabels = connWorker.DeletedRowLabels;
            var deletedColumnLabels = connWorker.DeletedColumnLabels;

            // Members list with removed new members
            var hiddenRowMembers = rowMembers.Where(m => newRowLabels.IndexOf(m) < 0).ToList();
            var hiddenColumnMembers = columnMembers.Where(m => newColumnLabels.IndexOf(m) < 0).ToList();

            // There are four caches, one per member list, because GetRowColumnIndex caches
            // positions for a single list.
            var rowHiddenIndexes = new ConcurrentDictionary<MemberHashedValuesEnumerable, int>();
            var rowVisibleIndexes = new ConcurrentDictionary<MemberHashedValuesEnumerable, int>();
            var columnHiddenIndexes = new ConcurrentDictionary<MemberHashedValuesEnumerable, int>();
            var columnVisibleIndexes = new ConcurrentDictionary<MemberHashedValuesEnumerable, int>();
            // The number of distinct deleted row label sets met so far. It is never cleared, so it
            // keeps growing across rows.
            var rowDeletedOffset = 0;
            var rowDeletedOffsetProcessed = new List<MemberHashedValuesEnumerable>();

            // The same count for columns, but reset on each new row, so it counts only deleted
            // columns met earlier in the current row.
            var columnDeletedOffset = 0;
            var columnDeletedOffsetProcessed = new List<MemberHashedValuesEnumerable>();
            
            if (visibleValue != null)
            {
                // The lambdas capture and update the offsets above, so the result depends on the
                // order in which the walker hands over cells.
                return RangeBlockWalker.FindGroups(
                    visibleValue,
                    rowWidth,
                    columnHeight,
                    (cell, labels, acc, newVisitedRow) =>
                    {
                        token.ThrowIfCancellationRequested();
                        var rowMemberValues = labels.Item1;
                        var columnMemberValues = labels.Item2;

                        if (!rowMemberValues.Any() || !columnMemberValues.Any())
                        {
                            // when row or column labels don't exist skip cell
                            return null;
                        }

                        // Clear column offset when first cell of a new row is been process
                        if (newVisitedRow)
                        {
                            // ClearOffset empties the processed list and returns 0, so the list
                            // and the count restart together.
                            columnDeletedOffset = ClearOffset(columnDeletedOffsetProcessed);
                        }

                        // Contains compares whole label sets, so a row counts as deleted only when
                        // its full label set is listed.
                        var rowMemberIsDeleted = deletedRowLabels.Contains(rowMemberValues);
                        if (rowMemberIsDeleted)
                        {
                            // Each distinct deleted label set raises the offset by one. Meeting
                            // the same set again leaves it unchanged.
                            rowDeletedOffset = ProcessMembersDeletedOffset(rowDeletedOffsetProcessed,
                                rowMemberValues);
                        }

                        var columnMemberIsDeleted = deletedColumnLabels.Contains(columnMemberValues);
                        if (columnMemberIsDeleted)
                        {
                            columnDeletedOffset =
                                ProcessMembersDeletedOffset(columnDeletedOffsetProcessed, columnMemberValues);
                        }

                        // A cell on a new or deleted line ends the block. Deleted lines have
                        // already moved the offsets above before this check.
                        var rowMemberUnknown = (newRowLabels.Contains(rowMemberValues) || rowMemberIsDeleted);
                        var columnMemberUnknown = (newColumnLabels.Contains(columnMemberValues) || columnMemberIsDeleted);

                        if (rowMemberUnknown || columnMemberUnknown)
                        {
                            return null;
                        }

                        // The position in the list without new rows, later shifted by the
                        // deleted-row offset.
                        var rowHiddenIndex =
                            GetRowColumnIndex(hiddenRowMembers, rowMemberValues, rowHiddenIndexes);
                        var rowVisibleIndex = GetRowColumnIndex(rowMembers, rowMemberValues, rowVisibleIndexes);

                        var columnHiddenIndex =
                            GetRowColumnIndex(hiddenColumnMembers, columnMemberValues, columnHiddenIndexes);
                        var columnVisibleIndex =
                            GetRowColumnIndex(columnMembers, columnMemberValues, columnVisibleIndexes);

                        // Example: hidden index 3 after two distinct deleted rows gives 5.
                        rowHiddenIndex = rowHiddenIndex + rowDeletedOffset;
                        columnHiddenIndex = columnHiddenIndex + columnDeletedOffset;

                        // The check comes after the offset, so only a negative sum rejects the
                        // cell.
                        if (rowHiddenIndex < 0 || columnHiddenIndex < 0)
                        {
                            return null;
                        }

                        // The value is read through the visible indexes, which address apiValues.
                        // The hidden row index is only recorded.
                        var memberValue = apiValues[rowVisibleIndex, columnVisibleIndex].Value;

                        // Entries are appended in acceptance order and read back in row-major
                        // order by apply.
                        acc = acc ?? new List<Tuple<int, int, object>>();
                        ((List<Tuple<int, int, object>>) acc).Add(
                            Tuple.Create(rowHiddenIndex, columnVisibleIndex, memberValue));

                        return acc;
                    },
                    (range, acc) =>
                    {
                        token.ThrowIfCancellationRequested();
                        var blockHeight = range.RangeEnd.Row - range.RangeStart.Row + 1;
                        var blockWidth = range.RangeEnd.Column - range.RangeStart.Column + 1;
                        range.Value = new object[blockHeight, blockWidth];
                        for (var i = 0; i < blockHeight; i++)
                        {
                            for (var j = 0; j < blockWidth; j++)
                            {
                                var rowIndex = i * blockWidth + j;
                                // Only the value from each entry is used, at the row-major
                                // position i*blockWidth+j, as in GetValueRanges.
                                range.Value[i, j] = ((List<Tuple<int, int, object>>) acc)[rowIndex].Item3;
                            }
                        }

                        return range;
                    });
            }

            return new List<RangeProperty>();
        }

        /// <summary>
        /// Parse number value to double
        /// </summary>
        /// <param name="value">Value to parse</param>
        /// <exception cref="ArgumentException">Value to parse is not a number</exception>
        public static double ParseDoubleNumberValue(object value)
        {
            // Only these four boxed numeric types are converted directly. Others, such as decimal
            // or short, fall through to the exception.
            if (value is double ||
                value is long ||
                value is float ||
                value is int)
            {
                // Invariant culture keeps the conversion independent of the current locale.
                return Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture);
            }

            if (value is string)
            {
                // The string must use '.' as the decimal separator whatever the user's locale. A
                // malformed string makes double.Parse throw FormatException.
                return double.Parse((string) value,
                    System.Globalization.CultureInfo.InvariantCulture);
            }

            // Also reached for null, because null fails every is test above.
            throw new ArgumentException(
                "failed to parse value to double",
                nameof(value));
        }

        /// <summary>
        /// Records a deleted label set once and returns how many distinct sets are recorded. Since
        /// Contains uses the set's equality, a repeated set does not raise the count.
        /// </summary>
        private static int ProcessMembersDeletedOffset(List<MemberHashedValuesEnumerable> processedMembersOffset,
            MemberHashedValuesEnumerable currentMbrs)
        {
            if (!processedMembersOffset.Contains(currentMbrs))
            {
                processedMembersOffset.Add(currentMbrs);
            }

            // The count is the new offset: the third distinct deleted set seen gives 3.
            return processedMembersOffset.Count;
        }

        /// <summary>
        /// Clears the list of offset
        /// </summary>
        /// <param name="processedOffset">Offset list</param>
        private static int ClearOffset(List<MemberHashedValuesEnumerable> processedOffset)
        {
            // Empties the caller's list in place, so later calls to ProcessMembersDeletedOffset
            // count from zero again.
            processedOffset.Clear();

            return 0;
        }
    }
}
