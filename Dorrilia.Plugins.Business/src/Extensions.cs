/*
 * Provides extension methods that keep a sheet range of dimension-reference cells in step with
 * changing metadata, map line-item formats to Excel number-format strings, turn cell data into
 * positioned cells, and classify HTTP status codes. The remove methods find the matching rows or
 * columns, work out the rectangles they occupied, and then delete them. The insert methods place
 * every known line in a slot array indexed by its cartesian or list position. They plan each new
 * line's rectangle against its nearest occupied neighbour and defer the real range edits until all
 * rectangles are known. Both kinds of method return merged rectangles so the caller can see which
 * sheet areas changed.
 */
using Dorrilia.CoreLib;
using Dorrilia.CoreLib.Collections.Generic2d;
using Dorrilia.CoreLib.Hashing;
using Dorrilia.CoreLib.Linq;
using Dorrilia.CoreLib.Linq2d;
using Dorrilia.CoreLib.Maths2d;
using Dorrilia.Plugins.Business.Cell;
using Dorrilia.Plugins.Business.GridShape;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Data.Models.Formatting;
using Dorrilia.Plugins.Data.Models.Formatting.Number;
using Dorrilia.Plugins.Data.Models.Formatting.Text;
using Dorrilia.Spreadsheet.Cell;
using Dorrilia.Spreadsheet.Excel.Cell;
using Dorrilia.Spreadsheet.Range;
using Dorrilia.Spreadsheet.Sheet;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;

namespace Dorrilia.Plugins.Business
{
    /// <summary>
    /// Holds all helpers as static extension methods; the private IDataLine types near the end are
    /// used only by the insert methods.
    /// </summary>
    public static class Extensions
    {
        #region Range Writer

        #region IMutableShapeRange Extensions

        /// <summary>
        /// Removes every line of the range whose whole sequence of reference IDs hashes to one of
        /// the given values, and returns the areas removed. The rectangles are built before any
        /// removal, so they use the sheet layout from before this call.
        /// </summary>
        public static IEnumerable<ImmutableRectangle> RemoveMetaData(
            this IMutableShapeRange range,
            IteratorOrientation rangeOrientation,
            IEnumerable<SeedFactorHash<long>> deletedMetaDataIDs
        )
        {
            if (range is null)
            {
                throw new ArgumentNullException(nameof(range));
            }

            if (deletedMetaDataIDs is null)
            {
                throw new ArgumentNullException(nameof(deletedMetaDataIDs));
            }

            // Nothing to match, so the range is left untouched and no rectangles are returned.
            if (!deletedMetaDataIDs.Any())
            {
                return Enumerable.Empty<ImmutableRectangle>();
            }

            // With Horizontal orientation rows are scanned and removed; any other orientation
            // value scans and removes columns.
            if (rangeOrientation is IteratorOrientation.Horizontal)
            {
                return RemoveMetaData_Vertical(range, deletedMetaDataIDs);
            }

            return RemoveMetaData_Horizontal(range, deletedMetaDataIDs);
        }

        /// <summary>
        /// Matches whole columns: a column is removed only when the hash of all its reference-cell
        /// values, in top-to-bottom order, equals one of the given hashes. Cells of other types are
        /// ignored when building the hash.
        /// </summary>
        private static IEnumerable<ImmutableRectangle> RemoveMetaData_Horizontal(
            IMutableShapeRange range,
            IEnumerable<SeedFactorHash<long>> deletedMetaData
        )
        {
            // A hash set gives constant-time lookups for each column, and it relies on
            // SeedFactorHash equality to compare whole lines.
            var ids = deletedMetaData.ToHashSet();
            var toDelete = new LinkedList<ICellLine>();

            foreach (var col in range.GetColumnEnumerable())
            {
                // Non-reference cells such as padding are dropped before hashing, so padding does
                // not stop a column from matching.
                var colData = new SeedFactorHash<long>(
                    col
                        .Select(cell => cell.Cell)
                        .OfType<DorriliaReferenceCell>()
                        .Select(x => x.Value)
                        .ToArray()
                );

                if (ids.Contains(colData))
                {
                    // Matching column of data so remove it
                    toDelete.AddLast(col);
                }
            }

            // Each deleted column is shifted left by the number of columns deleted before it,
            // which gives its position once the earlier deletions have been applied. Example:
            // columns at X=2,3,5 become X=2,2,3 and split into the groups [2,2] and [3]. Those
            // groups give the rectangles (X=2, width 2) and (X=3, width 1).
            var deletedRectangles = toDelete
                .Select(
                    (cellLine, index) => cellLine.ToRectangle().Translate(new ImmutableVector((-1 * index), 0))
                )
                .SplitWithPrevious(
                    (previous, current) => (previous.Y != current.Y || previous.Height != current.Height || previous.X != current.X)
                )
                .Select(
                    rectangles => new ImmutableRectangle(
                        rectangles.First().Offset,
                        new ImmutableVector(rectangles.Count, rectangles.First().Height)
                    )
                )
                .ToArray();

            // Removal happens only after the rectangles are computed, because removing columns
            // changes the lines that ToRectangle reads.
            foreach (var col in toDelete)
            {
                range.RemoveColumn(col);
            }

            return deletedRectangles;
        }

        /// <summary>
        /// Row counterpart of the column version: a row is removed when the hash of its
        /// reference-cell values, left to right, equals one of the given hashes.
        /// </summary>
        private static IEnumerable<ImmutableRectangle> RemoveMetaData_Vertical(
            IMutableShapeRange range,
            IEnumerable<SeedFactorHash<long>> deletedMetaData
        )
        {
            var ids = deletedMetaData.ToHashSet();
            var toDelete = new LinkedList<ICellLine>();

            foreach (var row in range.GetRowEnumerable())
            {
                var rowData = new SeedFactorHash<long>(
                    row
                        .Select(cell => cell.Cell)
                        .OfType<DorriliaReferenceCell>()
                        .Select(x => x.Value)
                );

                if (ids.Contains(rowData))
                {
                    // Matching row of data so remove it
                    toDelete.AddLast(row);
                }
            }

            // Rows are shifted up by the count of rows deleted before them. Consecutive deletions
            // therefore collapse onto one Y, and each group becomes a rectangle whose height is
            // the group size.
            var deletedRectangles = toDelete
                .Select(
                    (cellLine, index) => cellLine.ToRectangle().Translate(new ImmutableVector(0, (-1 * index)))
                )
                .SplitWithPrevious(
                    (previous, current) => (previous.X != current.X || previous.Width != current.Width || previous.Y != current.Y)
                )
                .Select(
                    rectangles => new ImmutableRectangle(
                        rectangles.First().Offset,
                        new ImmutableVector(rectangles.First().Width, rectangles.Count)
                    )
                )
                .ToArray();

            // Rows are removed only after their rectangles have been captured.
            foreach (var row in toDelete)
            {
                range.RemoveRow(row);
            }

            return deletedRectangles;
        }

        #region Insert

        /// <summary>
        /// Inserts new lines, each given as a hash of a member-ID sequence, into a range that lists
        /// the lines of allMetaData in order. A line's index in allMetaData is its slot. The method
        /// returns the merged rectangles that the new lines will occupy.
        /// </summary>
        public static IEnumerable<ImmutableRectangle> InsertMetaData(
            this IMutableShapeRange range,
            IteratorOrientation rangeOrientation,
            IEnumerable<IEnumerable<IDimensionMetaData>> allMetaData,
            IEnumerable<SeedFactorHash<long>> addedMetaData
        )
        {
            if (range is null)
            {
                throw new ArgumentNullException(nameof(range));
            }

            if (allMetaData is null)
            {
                throw new ArgumentNullException(nameof(allMetaData));
            }

            if (addedMetaData is null)
            {
                throw new ArgumentNullException(nameof(addedMetaData));
            }

            // Nothing to add, so the range is unchanged.
            if (!addedMetaData.Any())
            {
                return Enumerable.Empty<ImmutableRectangle>();
            }

            // A Horizontal orientation inserts rows; any other orientation inserts columns.
            if (rangeOrientation is IteratorOrientation.Horizontal)
            {
                return InsertMetaData_NonCartesian_Vertical(range, allMetaData, addedMetaData);
            }

            return InsertMetaData_NonCartesian_Horizontal(range, allMetaData, addedMetaData);
        }

        /// <summary>
        /// Non-cartesian column insertion: each entry of allMetaData is one complete column of
        /// members, identified by the hash of its ID sequence.
        /// </summary>
        private static IEnumerable<ImmutableRectangle> InsertMetaData_NonCartesian_Horizontal(
            IMutableShapeRange range,
            IEnumerable<IEnumerable<IDimensionMetaData>> allMetaData,
            IEnumerable<SeedFactorHash<long>> addedMetaData
        )
        {
            // There is one slot per metadata line. A slot stays null until an existing or planned
            // column claims it.
            var numCells = allMetaData.Count();
            var firstLines = new IDataLine[numCells];
            // Groups slot indices by line hash. Identical lines share one key, with their indices
            // queued in ascending order. Example: lines at 0 and 3 with the same hash give a queue
            // of [0,3], so the first matching column on the sheet claims slot 0 and the next
            // claims slot 3.
            var indexedMetaData = allMetaData
                .Select(
                    (line, index) => (
                        Line: line,
                        Index: index,
                        Hash: new SeedFactorHash<long>(
                            line.Select(item => item.ID)
                        )
                    )
                )
                .ToLookup(x => x.Hash, x => (x.Line, x.Index))
                .ToDictionary(x => x.Key, x => (x.First().Line, new Queue<int>(x.Select(idx => idx.Index))));

            // Only columns holding at least one reference cell take part; columns of other cells
            // are ignored.
            var excelLines = range.GetColumnEnumerable()
                .Where(col => col.Any(positionedCell => positionedCell.Cell is DorriliaReferenceCell));

            foreach (var excelLine in excelLines)
            {
                // Hashes the column's reference IDs the same way the lookup keys were hashed, so
                // equal member sequences match.
                var dorriliaRefCells0 = new SeedFactorHash<long>(
                    excelLine
                        .Select(item => item.Cell)
                        .OfType<DorriliaReferenceCell>()
                        .Select(cell => cell.Value)
                );

                // Columns whose hash is among the added ones are not registered, so they do not
                // take a slot here.
                if (!addedMetaData.Contains(dorriliaRefCells0))
                {
                    var index = -1;
                    // Dequeuing lets each sheet column claim the next free slot for its hash. Once
                    // the queue is empty, extra sheet columns with that hash get no slot.
                    if (indexedMetaData.ContainsKey(dorriliaRefCells0) && indexedMetaData[dorriliaRefCells0].Item2.Any())
                    {
                        index = indexedMetaData[dorriliaRefCells0].Item2.Dequeue();
                    }

                    if (index >= 0)
                    {
                        // Records the column already on the sheet so new columns can be positioned
                        // beside it.
                        firstLines[index] = new ExistingDataLine(excelLine);
                    }
                }
            }

            // For each added hash, builds reference cells from the line's members and takes the
            // first index still queued, meaning the first slot not claimed by a sheet column.
            // Ordering by slot matters: placement below depends on lower slots being planned
            // first.
            var newLines = addedMetaData
                .Select(x => indexedMetaData[x])
                .Select(item => (Column: item.Item1.Select(cell => new DorriliaReferenceCell(range.Sheet, cell)), Index: item.Item2.First()))
                .OrderBy(x => x.Index);

            // Holds the planned rectangle of every new column, in the order they are planned.
            var rectangles = new LinkedList<ImmutableRectangle>();
            // The range edits are deferred until every shape has been planned from the original
            // layout. Each action also swaps its planned slot for the real inserted line, which
            // later actions may use as their anchor.
            var propertiesBeforeAdding = new LinkedList<Action>();
            foreach (var newcell in newLines)
            {
                var newColumn = newcell.Column;
                var cartesianIndex = newcell.Index;

                // A planned slot that is already filled means the added line clashes with one
                // already shown.
                if (firstLines[cartesianIndex] != null)
                {
                    throw new Exception("Added data should never occupy the same cartesian position as existing data");
                }
                else
                {
                    // New columns are cut or padded with null cells to the range height. An empty
                    // range keeps the natural length.
                    var paddedColumn = range.Height > 0
                        ? PadLine(newColumn, range.Height, range.Sheet)
                        : newColumn;

                    // Prefers the nearest filled slot below this index as the anchor and inserts
                    // after it.
                    var adjacentLineIndex = IndexOfPreviousLine(firstLines, cartesianIndex);
                    ImmutableRectangle shape;
                    if (adjacentLineIndex >= 0)
                    {
                        // After a column planned in this pass, the new one sits one step further
                        // right. After an existing column, every column planned so far has a lower
                        // slot than that column, so it lands before it and shifts it right.
                        // Example: existing X=3 with two planned → X=3+2+1=6.
                        shape = firstLines[adjacentLineIndex] is NewDataLine
                            ? firstLines[adjacentLineIndex].Shape.Translate(new ImmutableVector(1, 0))
                            : firstLines[adjacentLineIndex].Shape.Translate(new ImmutableVector(rectangles.Count + 1, 0));

                        // Runs later, once the anchor slot holds a real line. A planned
                        // NewDataLine throws on CellLine, but the anchor's own action has run by
                        // then because actions run in slot order.
                        propertiesBeforeAdding.AddLast(() =>
                        {
                            var newCellLine = range.AddAfterColumn(
                                firstLines[adjacentLineIndex].CellLine,
                                paddedColumn
                            );
                            // Replaces the planned placeholder with the real inserted line so
                            // later actions can anchor on it.
                            firstLines[cartesianIndex] = new ExistingDataLine(
                                newCellLine
                            );
                        });
                    }
                    else
                    {
                        // No filled slot below, so the nearest filled slot above is used, and the
                        // new column is inserted before it.
                        adjacentLineIndex = IndexOfNextLine(firstLines, cartesianIndex);
                        if (adjacentLineIndex >= 0)
                        {
                            // The new column takes the anchor's place, and the anchor is shifted
                            // by the number of columns already planned.
                            shape = firstLines[adjacentLineIndex] is NewDataLine
                                ? firstLines[adjacentLineIndex].Shape
                                : firstLines[adjacentLineIndex].Shape.Translate(new ImmutableVector(rectangles.Count, 0));

                            propertiesBeforeAdding.AddLast(() =>
                            {
                                var newCellLine = range.AddBeforeColumn(
                                    firstLines[adjacentLineIndex].CellLine,
                                    paddedColumn
                                );
                                firstLines[cartesianIndex] = new ExistingDataLine(
                                    newCellLine
                                );
                            });
                        }
                        else
                        {
                            //This is the first line -> we've not deleted anything, but the range has been created with a width of 0 and height of 0 to make this work
                            shape = new ImmutableRectangle(
                                range.Offset.X,
                                range.Offset.Y,
                                1,
                                paddedColumn.Count()
                            );
                            // No slot is filled at all, so the column is appended to the range.
                            // Its shape starts at the range's offset.
                            propertiesBeforeAdding.AddLast(() =>
                            {
                                var newCellLine = range.AddLastColumn(paddedColumn);
                                firstLines[cartesianIndex] = new ExistingDataLine(
                                    newCellLine
                                );
                            });
                        }
                    }

                    // Marks the slot as planned right away so later new columns can anchor on it
                    // during planning.
                    firstLines[cartesianIndex] = new NewDataLine(shape);
                    rectangles.AddLast(shape);
                }
            }

            // Applies the range edits in the same ascending slot order the shapes were planned in.
            foreach (var action in propertiesBeforeAdding)
            {
                action.Invoke();
            }

            // Merges new columns that sit side by side with the same Y and height into one
            // rectangle. Example: shapes at X=4,5,8 give (X=4, width 2) and (X=8, width 1).
            return rectangles
                .OrderBy(x => x.X)
                .SplitWithPrevious(
                    (previous, current) => (previous.Y != current.Y || previous.Height != current.Height || previous.X + 1 != current.X)
                )
                .Select(
                    rectangles => new ImmutableRectangle(
                        rectangles.First().Offset,
                        new ImmutableVector(rectangles.Count, rectangles.First().Height)
                    )
                )
                .ToArray();
        }

        /// <summary>
        /// Row counterpart of the non-cartesian column insert. Rows are padded to the range width,
        /// and shapes advance along Y instead of X.
        /// </summary>
        private static IEnumerable<ImmutableRectangle> InsertMetaData_NonCartesian_Vertical(
            IMutableShapeRange range,
            IEnumerable<IEnumerable<IDimensionMetaData>> allMetaData,
            IEnumerable<SeedFactorHash<long>> addedMetaData)
        {
            var numCells = allMetaData.Count();
            var firstLines = new IDataLine[numCells];
            var indexedMetaData = allMetaData
                .Select(
                    (line, index) => (
                        Line: line,
                        Index: index,
                        Hash: new SeedFactorHash<long>(
                            line.Select(item => item.ID)
                        )
                    )
                )
                .ToLookup(x => x.Hash, x => (x.Line, x.Index))
                .ToDictionary(x => x.Key, x => (x.First().Line, new Queue<int>(x.Select(idx => idx.Index))));

            // Only rows holding a reference cell are matched against the metadata lines.
            var excelLines = range.GetRowEnumerable()
                .Where(line => line.Any(positionedCell => positionedCell.Cell is DorriliaReferenceCell));

            foreach (var excelLine in excelLines)
            {
                var dorriliaRefCells0 = new SeedFactorHash<long>(
                    excelLine
                        .Select(item => item.Cell)
                        .OfType<DorriliaReferenceCell>()
                        .Select(cell => cell.Value)
                );

                // Rows whose hash is among the added ones are skipped, so they do not claim a
                // slot.
                if (!addedMetaData.Contains(dorriliaRefCells0))
                {
                    var index = -1;
                    if (indexedMetaData.ContainsKey(dorriliaRefCells0) && indexedMetaData[dorriliaRefCells0].Item2.Any())
                    {
                        index = indexedMetaData[dorriliaRefCells0].Item2.Dequeue();
                    }
                    
                    if (index >= 0)
                    {
                        firstLines[index] = new ExistingDataLine(excelLine);
                    }
                }
            }
            // Each added hash takes the first slot not claimed by a sheet row. Sorting by slot
            // keeps the anchor logic below correct.
            var newLines = addedMetaData
                .Select(x => indexedMetaData[x])
                .Select(item => (Row: item.Item1.Select(cell => new DorriliaReferenceCell(range.Sheet, cell)), Index: item.Item2.First()))
                .OrderBy(x => x.Index);

            var rectangles = new LinkedList<ImmutableRectangle>();
            var propertiesBeforeAdding = new LinkedList<Action>();
            foreach (var newcell in newLines)
            {
                var newRow = newcell.Row;
                var cartesianIndex = newcell.Index;

                if (firstLines[cartesianIndex] != null)
                {
                    throw new Exception("Added data should never occupy the same cartesian position as existing data");
                }
                else
                {
                    // Rows are fitted to the range width by truncating or padding with null cells;
                    // an empty range keeps the natural length.
                    var paddedRow = range.Width > 0
                        ? PadLine(newRow, range.Width, range.Sheet)
                        : newRow;

                    var adjacentLineIndex = IndexOfPreviousLine(firstLines, cartesianIndex);
                    ImmutableRectangle shape;
                    if (adjacentLineIndex >= 0)
                    {
                        // After a planned row, the new row sits one step lower. After an existing
                        // row, it skips down over every row planned so far, since those all land
                        // above that row.
                        shape = firstLines[adjacentLineIndex] is NewDataLine
                            ? firstLines[adjacentLineIndex].Shape.Translate(new ImmutableVector(0, 1))
                            : firstLines[adjacentLineIndex].Shape.Translate(new ImmutableVector(0, rectangles.Count + 1));

                        propertiesBeforeAdding.AddLast(() =>
                        {
                            var newCellLine = range.AddAfterRow(
                                firstLines[adjacentLineIndex].CellLine,
                                paddedRow
                            );
                            firstLines[cartesianIndex] = new ExistingDataLine(
                                newCellLine
                            );
                        });
                    }
                    else
                    {
                        adjacentLineIndex = IndexOfNextLine(firstLines, cartesianIndex);
                        if (adjacentLineIndex >= 0)
                        {
                            shape = firstLines[adjacentLineIndex] is NewDataLine
                                ? firstLines[adjacentLineIndex].Shape
                                : firstLines[adjacentLineIndex].Shape.Translate(new ImmutableVector(0, rectangles.Count));

                            propertiesBeforeAdding.AddLast(() =>
                            {
                                var newCellLine = range.AddBeforeRow(
                                    firstLines[adjacentLineIndex].CellLine,
                                    paddedRow
                                );
                                firstLines[cartesianIndex] = new ExistingDataLine(
                                    newCellLine
                                );
                            });
                        }
                        else
                        {
                            //This is the first line -> we've not deleted anything, but the range has been created with a width of 0 and height of 0 to make this work
                            shape = new ImmutableRectangle(
                                range.Offset.X,
                                range.Offset.Y,
                                paddedRow.Count(),
                                1
                            );

                            propertiesBeforeAdding.AddLast(() =>
                            {
                                var newCellLine = range.AddLastRow(paddedRow);
                                firstLines[cartesianIndex] = new ExistingDataLine(
                                    newCellLine
                                );
                            });
                        }
                    }

                    // The placeholder lets later rows in this pass anchor here before any edit is
                    // applied.
                    firstLines[cartesianIndex] = new NewDataLine(shape);
                    rectangles.AddLast(shape);
                }
            }

            // Actions run in slot order, so each anchor has been replaced by a real row before it
            // is read.
            foreach (var action in propertiesBeforeAdding)
            {
                action.Invoke();
            }

            // Merges new rows that are vertically adjacent and share the same X and width into one
            // taller rectangle.
            return rectangles
                .OrderBy(x => x.Y)
                .SplitWithPrevious(
                    (previous, current) => (previous.X != current.X || previous.Width != current.Width || previous.Y + 1 != current.Y)
                )
                .Select(
                    rectangles => new ImmutableRectangle(
                        rectangles.First().Offset,
                        new ImmutableVector(rectangles.First().Width, rectangles.Count)
                    )
                )
                .ToArray();
        }

        #endregion

        #endregion

        #endregion

        #region Formats

        /// <summary>
        /// Returns the numeric subtype that fits the format's data type: the number type, the
        /// timespan type for dates, the text type, or the dimension ID. Returns null when that
        /// field is unset or the data type has no subtype.
        /// </summary>
        public static long? GetSubType(this LineItemFormat format)
        {
            switch (format.DataType)
            {
                case DataType.Number:
                    // The nullable enum is converted to its underlying number, and a null field
                    // stays null.
                    return format.NumberType == null ? null : (long?)format.NumberType;
                case DataType.Date:
                case DataType.Datetime:
                    return format.TimespanType == null ? null : (long?)format.TimespanType;
                case DataType.Text:
                    return format.TextType == null ? null : (long?)format.TextType;
                case DataType.Dimension:
                    // Dimension formats use DimensionAid directly as their subtype.
                    return format.DimensionAid;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Chooses an Excel number-format string by data type.
        /// </summary>
        public static string ToExcelFormat(this LineItemFormat lineItemFormat)
        {
            if (lineItemFormat is null)
            {
                throw new ArgumentNullException(nameof(lineItemFormat));
            }

            switch (lineItemFormat.DataType)
            {
                case DataType.Number:
                    return ToExcelFormat_Number(lineItemFormat);
                case DataType.Date:
                    return ToExcelFormat_Date(lineItemFormat);
                case DataType.Boolean:
                    return ToExcelFormat_Boolean(lineItemFormat);
                case DataType.Datetime:
                    return ToExcelFormat_DateTime(lineItemFormat);
                // Text, Dimension and any other data type fall back to the text formatting rules.
                default:
                    return ToExcelFormat_Text(lineItemFormat);
            }
        }

        /// <summary>
        /// Maps text subtypes to format strings; "@" is Excel's text-format code.
        /// </summary>
        private static string ToExcelFormat_Text(LineItemFormat lineItemFormat)
        {
            switch (lineItemFormat.TextType)
            {
                // With no subtype, the cell is formatted as plain text.
                case null:
                    return "@";

                // https://techcommunity.microsoft.com/t5/excel/a-new-generation-of-data-types-has-arrived/ba-p/3406396
                // If either __URL__ or __EMAIL__ patterns are present in the cell format we will see if it will be one of the new Url or Email types.

                case TextType.Email:
                    return "__EMAIL__";

                case TextType.Link:
                    return "__URL__";
            }

            // Text subtypes other than Email and Link are also formatted as plain text.
            return "@";
        }

        /// <summary>
        /// Builds a number format in stages: digit pattern, currency or percentage, custom units, a
        /// negative section, then a zero section. Later stages add further sections to the same
        /// builder, so the order of these steps decides the section order.
        /// </summary>
        private static string ToExcelFormat_Number(LineItemFormat lineItemFormat)
        {
            // Starts from an empty builder; every step below adds to it.
            var formatBuilder = NumberCell.GetEmptyFormatBuilder();

            // Any thousands marker other than None adds optional digits followed by a thousands
            // separator.
            if (lineItemFormat.ThousandsMarker != null && lineItemFormat.ThousandsMarker != ThousandsMarker.None)
            {
                formatBuilder = formatBuilder.OptionalDigit(3)
                    .ThousandSeparator();
            }

            // Significant figures take priority over decimal places. Example: 3 gives one digit, a
            // decimal point, one digit, then two optional digits.
            if (lineItemFormat.MinimumSignificantFigures != null && lineItemFormat.MinimumSignificantFigures > 0)
            {
                formatBuilder = formatBuilder.Digit(1).DecimalPlace().Digit(1).OptionalDigit((byte)(lineItemFormat.MinimumSignificantFigures.Value - 1));
            }
            else if (lineItemFormat.DecimalPlaces != null && lineItemFormat.DecimalPlaces > -1)
            {
                // At least one integer digit is always shown. A value of 0 adds nothing more, so
                // no decimal point appears.
                formatBuilder = formatBuilder.Digit(1);
                if (lineItemFormat.DecimalPlaces > 0)
                {
                    // Example: DecimalPlaces 2 adds a decimal point followed by two fixed digits.
                    formatBuilder = formatBuilder.DecimalPlace().Digit((byte)lineItemFormat.DecimalPlaces.Value);
                }
            }
            else
            {
                // If neither precision is set, the default is one digit, a decimal point and one
                // digit.
                formatBuilder = formatBuilder.Digit(1).DecimalPlace().Digit(1);
            }

            if (lineItemFormat.NumberType != null)
            {
                switch (lineItemFormat.NumberType.Value)
                {
                    case NumberType.Currency:
                        // Currency formatting needs both a currency code and a display type;
                        // without both, no currency marker is added.
                        if (lineItemFormat.CurrencyCode != null && lineItemFormat.NumberDisplayType != null)
                        {
                            // Resolves the code to a symbol the builder supports, plus an optional
                            // letter prefix for codes that share that symbol.
                            var (currency, customSymbol) = GetSupportCurrency(lineItemFormat.CurrencyCode.Value);

                            // The native symbol is used only for symbol display of a supported
                            // currency; otherwise the code text is written as a prefix.
                            if (lineItemFormat.NumberDisplayType == DisplayType.CurrencySymbol && currency != NumberCell.SupportedCurrencies.None)
                            {
                                if (customSymbol is null)
                                {
                                    formatBuilder = formatBuilder.Currency(currency);
                                }
                                else
                                {
                                    // Builds a custom prefix from the letter code, the symbol text
                                    // and a space.
                                    formatBuilder = formatBuilder.Prefix(customSymbol + currency.ToStringValue(null) + " ");
                                }
                            }
                            else
                            {
                                // Falls back to the currency code as text, followed by a space.
                                formatBuilder = formatBuilder.Prefix($"{lineItemFormat.CurrencyCode.Value} ");
                            }
                        }

                        break;
                    case NumberType.Percentage:
                        formatBuilder = formatBuilder.Percentage();
                        break;
                }
            }

            // Custom units are HTML-decoded and trimmed. Double quotes become single quotes
            // because Excel formats use double quotes to mark literal text.
            if (lineItemFormat.NumberDisplayType != null && lineItemFormat.NumberDisplayType == DisplayType.CustomPrefix)
            {
                formatBuilder = formatBuilder.Prefix($"{WebUtility.HtmlDecode(lineItemFormat.CustomUnits.Trim()).Replace("\"", "'")} ");
            }

            if (lineItemFormat.NumberDisplayType != null && lineItemFormat.NumberDisplayType == DisplayType.CustomSuffix)
            {
                // Same cleanup as the prefix, with the units placed after the number behind a
                // space.
                formatBuilder = formatBuilder.Suffix($" {WebUtility.HtmlDecode(lineItemFormat.CustomUnits.Trim()).Replace("\"", "'")}");
            }

            // Clones the positive section into a second, negative section that shows either a
            // minus sign or parentheses.
            if (lineItemFormat.NegativeMarker != null)
            {
                switch (lineItemFormat.NegativeMarker)
                {
                    case NegativeMarker.Minus_Sign:
                        formatBuilder = formatBuilder.NewSectionAsClone()
                            .Negative(NumberCell.FormatBuilder.NegativeSectionType.Minus);
                        break;
                    case NegativeMarker.Parentheses:
                        formatBuilder = formatBuilder.NewSectionAsClone()
                            .Negative(NumberCell.FormatBuilder.NegativeSectionType.Parentheses);
                        break;
                }
            }

            // Excel formats order their sections as positive, negative, zero. A zero section
            // therefore needs a negative section before it. One is added here when the zero
            // display is not plain Zero and no negative marker has already added one.
            if (lineItemFormat.ZeroDisplay != null
                && lineItemFormat.ZeroDisplay != ZeroDisplay.Zero
                && !(lineItemFormat.NegativeMarker != null && lineItemFormat.NegativeMarker != NegativeMarker.None))
            {
                formatBuilder = formatBuilder.NewSectionAsClone().Negative(NumberCell.FormatBuilder.NegativeSectionType.Minus);
            }

            // Adds the third, zero section: Hyphen gets a new section with a minus sign, and Blank
            // gets an empty one.
            if (lineItemFormat.ZeroDisplay != null)
            {
                switch (lineItemFormat.ZeroDisplay.Value)
                {
                    case ZeroDisplay.Hyphen:
                        formatBuilder = formatBuilder.NewSection()
                            .Negative(NumberCell.FormatBuilder.NegativeSectionType.Minus);
                        break;
                    case ZeroDisplay.Blank:
                        formatBuilder = formatBuilder.NewSection();
                        break;
                }
            }

            // The builder turns its sections into the final format string.
            return formatBuilder.ToString();
        }

        /// <summary>
        /// Returns the builder's currency symbol and an optional letter prefix. A null prefix means
        /// the native symbol is enough, and None means no symbol is supported.
        /// </summary>
        private static Tuple<NumberCell.SupportedCurrencies, string> GetSupportCurrency(CurrencyCode currencyCode)
        {
            switch (currencyCode)
            {
                case CurrencyCode.USD:
                    return Tuple.Create(NumberCell.SupportedCurrencies.Dollar, (string)null);
                case CurrencyCode.EUR:
                    return Tuple.Create(NumberCell.SupportedCurrencies.Euro, (string)null);
                case CurrencyCode.GBP:
                    return Tuple.Create(NumberCell.SupportedCurrencies.Sterling, (string)null);
                case CurrencyCode.JPY:
                    return Tuple.Create(NumberCell.SupportedCurrencies.Yen, (string)null);
                case CurrencyCode.AUD:
                    return Tuple.Create(NumberCell.SupportedCurrencies.Dollar, "AU");
                case CurrencyCode.CAD:
                    return Tuple.Create(NumberCell.SupportedCurrencies.Dollar, "CA");
                case CurrencyCode.CNY:
                    return Tuple.Create(NumberCell.SupportedCurrencies.Yen, "CN");
                case CurrencyCode.HKD:
                    return Tuple.Create(NumberCell.SupportedCurrencies.Yen, "HK");
                // Unknown codes return None, which sends the caller to the code-text prefix
                // branch.
                default:
                    return Tuple.Create(NumberCell.SupportedCurrencies.None, string.Empty);
            }
        }

        /// <summary>
        /// Returns the short date pattern of the current culture, so the result depends on the
        /// culture of the thread at the time of the call.
        /// </summary>
        private static string ToExcelFormat_Date(LineItemFormat lineItemFormat)
        {
            return CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
        }

        /// <summary>
        /// A missing timespan type formats the cell as text; otherwise the type's own string value
        /// is the format.
        /// </summary>
        private static string ToExcelFormat_DateTime(LineItemFormat lineItemFormat)
        {
            if (lineItemFormat.TimespanType == null)
            {
                return "@";
            }

            return lineItemFormat.TimespanType.Value.ToStringValue(null);
        }

        /// <summary>
        /// Boolean cells use the "0" format.
        /// </summary>
        private static string ToExcelFormat_Boolean(LineItemFormat lineItemFormat)
        {
            return "0";
        }

        #endregion

        #region Misc

        /// <summary>
        /// Wraps a single ID in a one-element array so it hashes the same way as a one-member line.
        /// </summary>
        public static SeedFactorHash<long> GetSeedFactorHash(this long id)
        {
            return GetSeedFactorHash(
                new long[] { id }
            );
        }

        /// <summary>
        /// Hashes the whole ID sequence in order, matching how the range methods hash the reference
        /// cells in each line.
        /// </summary>
        public static SeedFactorHash<long> GetSeedFactorHash(this IEnumerable<long> ids)
        {
            return new SeedFactorHash<long>(
                ids
            );
        }

        /// <summary>
        /// Turns one CellData into a styled cell placed at one or more sheet positions. This is an
        /// iterator, so the null checks and all other work run only when the result is first
        /// enumerated, not when the method is called.
        /// </summary>
        public static IEnumerable<PositionedCell> ToCells(
            this CellData cellData,
            ISheet sheet,
            CellFactory cellFactory,
            IGridShape<IDimensionMetaData> quatavioGridShape,
            ImmutableVector offset,
            IGridShape<IDimensionDataType> excelGridShape = null,
            bool isConnectionWritable = false
        )
        {
            if (cellData is null)
            {
                throw new ArgumentNullException(nameof(cellData));
            }

            if (sheet is null)
            {
                throw new ArgumentNullException(nameof(sheet));
            }

            if (cellFactory is null)
            {
                throw new ArgumentNullException(nameof(cellFactory));
            }

            if (quatavioGridShape is null)
            {
                throw new ArgumentNullException(nameof(quatavioGridShape));
            }

            // Converts the data's flat index into a position in the quatavio grid and reads the
            // metadata tuples found there.
            var quatavioPosition = quatavioGridShape.GetPositionFromQuatavioIndex((uint)cellData.Index);
            var quatavioMetaData = quatavioGridShape.GetMetaData(quatavioPosition).ToArray();
            // Exactly one metadata entry must be a LineItem; Single throws if there are none or
            // more than one. That entry's format sets the cell's format.
            var dataFormat = ((LineItem)quatavioMetaData.Single(x => x.Item1 is LineItem).Item1).Format.ToExcelFormat();

            // Without an Excel grid shape, the cell stays at its quatavio position. With one, the
            // metadata can map it to several positions. Every position is moved by the offset.
            var excelPositions = excelGridShape is null
                ? new[] { quatavioPosition + offset }
                : excelGridShape
                    .GetPositions(quatavioMetaData.Select(x => ((IDimensionDataType)x.Item1, x.Item2)).ToArray())
                    .Select(x => x + offset);

            // The factory decides the concrete cell type from the value and format, and failing to
            // create one is treated as an error.
            if (!cellFactory.TryCreateCell(sheet, cellData.Value, dataFormat, cellData.IsWritable, out var cell))
            {
                throw new Exception("Unknown cell type");
            }

            // Styling applies only to cells that support it. The writable style shows a cell as
            // writable only when both the connection and the cell allow writing.
            if (cell.HasStyle)
            {
                if (cell.HasWritable)
                {
                    CellStyling.ApplyWritableStyling((IStyledCell)cell, isConnectionWritable && ((IWritableCell)cell).IsWritable);
                }

                CellStyling.ApplyDataStyling((IStyledCell)cell, quatavioMetaData);
            }

            // The same cell instance is yielded at every position.
            foreach (var excelPosition in excelPositions)
            {
                yield return new PositionedCell(cell, excelPosition);
            }
        }

        #endregion

        #region IMutableShapeRange

        /// <summary>
        /// Adds one column for each cartesian combination of the dimensions.
        /// </summary>
        public static void PopulateColumnRange(this IMutableShapeRange range, IEnumerable<IEnumerable<IDimensionMetaData>> metaData)
        {
            PopulateRange(range, metaData, IteratorOrientation.Vertical, true);
        }

        /// <summary>
        /// Adds one row for each cartesian combination of the dimensions.
        /// </summary>
        public static void PopulateRowRange(this IMutableShapeRange range, IEnumerable<IEnumerable<IDimensionMetaData>> metaData)
        {
            PopulateRange(range, metaData, IteratorOrientation.Horizontal, true);
        }

        /// <summary>
        /// Fills a range from metadata by appending lines. Each line becomes a new column for
        /// Vertical orientation or a new row for any other value.
        /// </summary>
        public static void PopulateRange(
            this IMutableShapeRange range,
            IEnumerable<IEnumerable<IDimensionMetaData>> metaData,
            IteratorOrientation iteratorOrientation,
            bool isCartesian = true)
        {
            if (range is null)
            {
                throw new ArgumentNullException(nameof(range));
            }

            if (metaData is null)
            {
                throw new ArgumentNullException(nameof(metaData));
            }

            // A grid of reference cells in which each grid row is one line to append.
            Array2dView<DorriliaReferenceCell> metaDataGrids = null;

            if (isCartesian)
            {
                // Cartesian mode crosses every dimension with every other. Example: dimensions
                // {a,b} and {x,y,z} give six lines of two cells each.
                metaDataGrids = metaData
                    .CartesianProduct()
                    .Select(line => line.Select(dimensionMember => new DorriliaReferenceCell(range.Sheet, dimensionMember)))
                    .ToArray2dView();
            }
            else
            {
                // Non-cartesian mode uses each metadata entry directly as one line.
                metaDataGrids = metaData
                    .Select(part => part.Select(dimensionMember => new DorriliaReferenceCell(range.Sheet, dimensionMember)))
                    .ToArray2dView();
            }

            // Lines are appended in grid order, so the range ends up in the same order as the
            // metadata.
            foreach (var cartesianPart in metaDataGrids.GetRowEnumerable())
            {
                if (iteratorOrientation is IteratorOrientation.Vertical)
                {
                    range.AddLastColumn(cartesianPart);
                }
                else
                {
                    range.AddLastRow(cartesianPart);
                }
            }
        }

        #endregion

        #region Axes

        #region IMutableShapeRange Extensions

        /// <summary>
        /// Removes every line of the range that holds any of the given member IDs, and returns the
        /// areas removed in the layout from before the call.
        /// </summary>
        public static IEnumerable<ImmutableRectangle> RemoveMetaData(
            this IMutableShapeRange range,
            IteratorOrientation rangeOrientation,
            IEnumerable<long> deletedMetaDataIDs
        )
        {
            if (range is null)
            {
                throw new ArgumentNullException(nameof(range));
            }

            if (deletedMetaDataIDs is null)
            {
                throw new ArgumentNullException(nameof(deletedMetaDataIDs));
            }

            // No IDs were given, so nothing is removed.
            if (!deletedMetaDataIDs.Any())
            {
                return Enumerable.Empty<ImmutableRectangle>();
            }

            // Horizontal orientation removes rows; any other orientation removes columns.
            if (rangeOrientation is IteratorOrientation.Horizontal)
            {
                return RemoveMetaData_Vertical(range, deletedMetaDataIDs);
            }

            return RemoveMetaData_Horizontal(range, deletedMetaDataIDs);
        }

        /// <summary>
        /// Removes a column when any one of its reference-cell IDs is in the deleted set, unlike
        /// the hash version, which needs the whole line to match.
        /// </summary>
        private static IEnumerable<ImmutableRectangle> RemoveMetaData_Horizontal(
            IMutableShapeRange range,
            IEnumerable<long> deletedMetaData
        )
        {
            var deletedIDs = deletedMetaData.ToHashSet();
            var toDelete = new LinkedList<ICellLine>();

            foreach (var col in range.GetColumnEnumerable())
            {
                var dorriliaIDs = col
                    .Select(cell => cell.Cell)
                    .OfType<DorriliaReferenceCell>()
                    .Select(x => x.Value);

                // A single matching member is enough to remove the whole column.
                if (dorriliaIDs.Any(id => deletedIDs.Contains(id)))
                {
                    // Matching column of data so remove it
                    toDelete.AddLast(col);
                }
            }

            // Each deleted column is shifted back by the count of columns deleted before it, and
            // consecutive deletions merge into one rectangle per run.
            var deletedRectangles = toDelete
                .Select(
                    (cellLine, index) => cellLine.ToRectangle().Translate(new ImmutableVector((-1 * index), 0))
                )
                .SplitWithPrevious(
                    (previous, current) => (previous.Y != current.Y || previous.Height != current.Height || previous.X != current.X)
                )
                .Select(
                    rectangles => new ImmutableRectangle(
                        rectangles.First().Offset,
                        new ImmutableVector(rectangles.Count, rectangles.First().Height)
                    )
                )
                .ToArray();

            foreach (var col in toDelete)
            {
                range.RemoveColumn(col);
            }

            return deletedRectangles;
        }

        /// <summary>
        /// Row counterpart: a row is removed when any of its reference IDs has been deleted, and
        /// shifted rectangles are grouped along Y.
        /// </summary>
        private static IEnumerable<ImmutableRectangle> RemoveMetaData_Vertical(
            IMutableShapeRange range,
            IEnumerable<long> deletedMetaData
        )
        {
            var deletedIDs = deletedMetaData.ToHashSet();
            var toDelete = new LinkedList<ICellLine>();

            foreach (var row in range.GetRowEnumerable())
            {
                var dorriliaIDs = row
                    .Select(cell => cell.Cell)
                    .OfType<DorriliaReferenceCell>()
                    .Select(x => x.Value);

                if (dorriliaIDs.Any(id => deletedIDs.Contains(id)))
                {
                    // Matching row of data so remove it
                    toDelete.AddLast(row);
                }
            }

            var deletedRectangles = toDelete
                .Select(
                    (cellLine, index) => cellLine.ToRectangle().Translate(new ImmutableVector(0, (-1 * index)))
                )
                .SplitWithPrevious(
                    (previous, current) => (previous.X != current.X || previous.Width != current.Width || previous.Y != current.Y)
                )
                .Select(
                    rectangles => new ImmutableRectangle(
                        rectangles.First().Offset,
                        new ImmutableVector(rectangles.First().Width, rectangles.Count)
                    )
                )
                .ToArray();

            foreach (var row in toDelete)
            {
                range.RemoveRow(row);
            }

            return deletedRectangles;
        }

        #region Insert

        /// <summary>
        /// Inserts the lines that the added members create in a cartesian layout of the dimension
        /// lists, and returns the merged rectangles of the new lines. Each line's slot comes from
        /// its mixed-radix position in that product.
        /// </summary>
        public static IEnumerable<ImmutableRectangle> InsertMetaData(
            this IMutableShapeRange range,
            IteratorOrientation rangeOrientation,
            IEnumerable<IList<IDimensionMetaData>> allMetaData,
            IEnumerable<IDimensionMetaData> addedMetaData
        )
        {
            if (range is null)
            {
                throw new ArgumentNullException(nameof(range));
            }

            if (allMetaData is null)
            {
                throw new ArgumentNullException(nameof(allMetaData));
            }

            if (addedMetaData is null)
            {
                throw new ArgumentNullException(nameof(addedMetaData));
            }

            if (!addedMetaData.Any())
            {
                return Enumerable.Empty<ImmutableRectangle>();
            }

            if (rangeOrientation is IteratorOrientation.Horizontal)
            {
                return InsertMetaData_Vertical(range, allMetaData, addedMetaData);
            }

            return InsertMetaData_Horizontal(range, allMetaData, addedMetaData);
        }

        /// <summary>
        /// Cartesian column insert: every combination of one member per dimension has a fixed slot,
        /// and new columns are placed between the existing ones in slot order.
        /// </summary>
        private static IEnumerable<ImmutableRectangle> InsertMetaData_Horizontal(
            IMutableShapeRange range,
            IEnumerable<IList<IDimensionMetaData>> allMetaData,
            IEnumerable<IDimensionMetaData> addedMetaData
        )
        {
            // The number of slots is the product of the dimension sizes; for example, sizes 2, 3
            // and 4 give 24. An empty dimension makes it 0.
            var numCells = allMetaData.Aggregate(1, (accumulated, result) => accumulated = accumulated * result.Count);
            var firstLines = new IDataLine[numCells];
            // For each dimension, maps a member ID to its position within that dimension;
            // GetCartesianIndex uses these positions.
            var indexedMetaData = allMetaData
                .Select(
                    dimension => dimension
                        .Select((member, index) => (member, index))
                        .ToDictionary(
                            x => x.member.ID,
                            x => x.index
                        )
                )
                .ToArray();

            // Only columns that hold at least one reference cell can be placed in a slot.
            var excelLines = range.GetColumnEnumerable()
                .Where(col => col.Any(positionedCell => positionedCell.Cell is DorriliaReferenceCell));
            foreach (var excelLine in excelLines)
            {
                var dorriliaRefCells = excelLine
                    .Select(item => item.Cell)
                    .OfType<DorriliaReferenceCell>();

                // The slot comes from the column's reference IDs, read in dimension order. A
                // result of -1 means the cell count does not match the number of dimensions.
                var id = GetCartesianIndex(dorriliaRefCells, indexedMetaData);
                // The first sheet column found for a slot keeps it, and later duplicates are
                // ignored.
                if (id >= 0 && firstLines[id] == null)
                {
                    firstLines[id] = new ExistingDataLine(excelLine);
                }
            }

            // Creates every new combination that involves an added member, gives each its slot,
            // and sorts them so lower slots are planned first.
            var newLines = GetCartesiansOfAdded(range.Sheet, allMetaData, addedMetaData)
                .Select(x => (Column: x, Index: GetCartesianIndex(x, indexedMetaData)))
                .OrderBy(x => x.Index);

            var rectangles = new LinkedList<ImmutableRectangle>();
            var propertiesBeforeAdding = new LinkedList<Action>();
            foreach (var newcell in newLines)
            {
                var newColumn = newcell.Column;
                var cartesianIndex = newcell.Index;

                // A new combination whose slot is already filled is skipped only when all of its
                // members have negative IDs; otherwise it throws.
                if (firstLines[cartesianIndex] != null)
                {
                    if (!newcell.Column.All(a => a.MetaData.ID < 0))
                    {
                        throw new Exception("Added data should never occupy the same cartesian position as existing data");
                    }
                }
                else
                {
                    // Columns are fitted to the range height by truncating or padding with null
                    // cells.
                    var paddedColumn = range.Height > 0
                        ? PadLine(newColumn, range.Height, range.Sheet)
                        : newColumn;

                    var adjacentLineIndex = IndexOfPreviousLine(firstLines, cartesianIndex);
                    ImmutableRectangle shape;
                    if (adjacentLineIndex >= 0)
                    {
                        // Same placement as the non-cartesian version: one step after a planned
                        // column, or past every planned column after an existing one.
                        shape = firstLines[adjacentLineIndex] is NewDataLine
                            ? firstLines[adjacentLineIndex].Shape.Translate(new ImmutableVector(1, 0))
                            : firstLines[adjacentLineIndex].Shape.Translate(new ImmutableVector(rectangles.Count + 1, 0));

                        propertiesBeforeAdding.AddLast(() =>
                        {
                            var newCellLine = range.AddAfterColumn(
                                firstLines[adjacentLineIndex].CellLine,
                                paddedColumn
                            );
                            firstLines[cartesianIndex] = new ExistingDataLine(
                                newCellLine
                            );
                        });
                    }
                    else
                    {
                        adjacentLineIndex = IndexOfNextLine(firstLines, cartesianIndex);
                        if (adjacentLineIndex >= 0)
                        {
                            shape = firstLines[adjacentLineIndex] is NewDataLine
                                ? firstLines[adjacentLineIndex].Shape
                                : firstLines[adjacentLineIndex].Shape.Translate(new ImmutableVector(rectangles.Count, 0));

                            propertiesBeforeAdding.AddLast(() =>
                            {
                                var newCellLine = range.AddBeforeColumn(
                                    firstLines[adjacentLineIndex].CellLine,
                                    paddedColumn
                                );
                                firstLines[cartesianIndex] = new ExistingDataLine(
                                    newCellLine
                                );
                            });
                        }
                        else
                        {
                            //This is the first line -> we've not deleted anything, but the range has been created with a width of 0 and height of 0 to make this work
                            shape = new ImmutableRectangle(
                                range.Offset.X,
                                range.Offset.Y,
                                1,
                                paddedColumn.Count()
                            );
                            propertiesBeforeAdding.AddLast(() =>
                            {
                                var newCellLine = range.AddLastColumn(paddedColumn);
                                firstLines[cartesianIndex] = new ExistingDataLine(
                                    newCellLine
                                );
                            });
                        }
                    }

                    firstLines[cartesianIndex] = new NewDataLine(shape);
                    rectangles.AddLast(shape);
                }
            }

            // Applies the deferred column edits in slot order, replacing each placeholder with the
            // real column.
            foreach (var action in propertiesBeforeAdding)
            {
                action.Invoke();
            }

            // Merges new columns that sit side by side with the same Y and height.
            return rectangles
                .OrderBy(x => x.X)
                .SplitWithPrevious(
                    (previous, current) => (previous.Y != current.Y || previous.Height != current.Height || previous.X + 1 != current.X)
                )
                .Select(
                    rectangles => new ImmutableRectangle(
                        rectangles.First().Offset,
                        new ImmutableVector(rectangles.Count, rectangles.First().Height)
                    )
                )
                .ToArray();
        }

        /// <summary>
        /// Row counterpart of the cartesian column insert: slots come from the mixed-radix
        /// position, and shapes advance along Y.
        /// </summary>
        private static IEnumerable<ImmutableRectangle> InsertMetaData_Vertical(
            IMutableShapeRange range,
            IEnumerable<IList<IDimensionMetaData>> allMetaData,
            IEnumerable<IDimensionMetaData> addedMetaData)
        {
            // Slot count is the product of the dimension sizes, with one slot for each possible
            // row.
            var numCells = allMetaData.Aggregate(1, (accumulated, result) => accumulated = accumulated * result.Count);
            var firstLines = new IDataLine[numCells];
            var indexedMetaData = allMetaData
                .Select(
                    dimension => dimension
                        .Select((member, index) => (member, index))
                        .ToDictionary(
                            x => x.member.ID,
                            x => x.index
                        )
                )
            .ToArray();

            var excelLines = range.GetRowEnumerable()
                .Where(col => col.Any(positionedCell => positionedCell.Cell is DorriliaReferenceCell));

            foreach (var excelLine in excelLines)
            {
                var dorriliaRefCells = excelLine
                    .Select(item => item.Cell)
                    .OfType<DorriliaReferenceCell>();

                var id = GetCartesianIndex(dorriliaRefCells, indexedMetaData);
                if (id >= 0 && firstLines[id] == null)
                {
                    firstLines[id] = new ExistingDataLine(excelLine);
                }
            }

            var newLines = GetCartesiansOfAdded(range.Sheet, allMetaData, addedMetaData)
                .Select(x => (Row: x, Index: GetCartesianIndex(x, indexedMetaData)))
                .OrderBy(x => x.Index);

            var rectangles = new LinkedList<ImmutableRectangle>();
            var propertiesBeforeAdding = new LinkedList<Action>();
            foreach (var newcell in newLines)
            {
                var newRow = newcell.Row;
                var cartesianIndex = newcell.Index;

                if (firstLines[cartesianIndex] != null)
                {
                    if (!newcell.Row.All(a => a.MetaData.ID < 0))
                    {
                        throw new Exception("Added data should never occupy the same cartesian position as existing data");
                    }
                }
                else
                {
                    var paddedRow = range.Width > 0
                        ? PadLine(newRow, range.Width, range.Sheet)
                        : newRow;

                    var adjacentLineIndex = IndexOfPreviousLine(firstLines, cartesianIndex);
                    ImmutableRectangle shape;
                    if (adjacentLineIndex >= 0)
                    {
                        shape = firstLines[adjacentLineIndex] is NewDataLine
                            ? firstLines[adjacentLineIndex].Shape.Translate(new ImmutableVector(0, 1))
                            : firstLines[adjacentLineIndex].Shape.Translate(new ImmutableVector(0, rectangles.Count + 1));

                        propertiesBeforeAdding.AddLast(() =>
                        {
                            var newCellLine = range.AddAfterRow(
                                firstLines[adjacentLineIndex].CellLine,
                                paddedRow
                            );
                            firstLines[cartesianIndex] = new ExistingDataLine(
                                newCellLine
                            );
                        });
                    }
                    else
                    {
                        adjacentLineIndex = IndexOfNextLine(firstLines, cartesianIndex);
                        if (adjacentLineIndex >= 0)
                        {
                            shape = firstLines[adjacentLineIndex] is NewDataLine
                                ? firstLines[adjacentLineIndex].Shape
                                : firstLines[adjacentLineIndex].Shape.Translate(new ImmutableVector(0, rectangles.Count));

                            propertiesBeforeAdding.AddLast(() =>
                            {
                                var newCellLine = range.AddBeforeRow(
                                    firstLines[adjacentLineIndex].CellLine,
                                    paddedRow
                                );
                                firstLines[cartesianIndex] = new ExistingDataLine(
                                    newCellLine
                                );
                            });
                        }
                        else
                        {
                            //This is the first line -> we've not deleted anything, but the range has been created with a dimension of 0,0 to make this work
                            shape = new ImmutableRectangle(
                                range.Offset.X,
                                range.Offset.Y,
                                paddedRow.Count(),
                                1
                            );

                            propertiesBeforeAdding.AddLast(() =>
                            {
                                var newCellLine = range.AddLastRow(paddedRow);
                                firstLines[cartesianIndex] = new ExistingDataLine(
                                    newCellLine
                                );
                            });
                        }
                    }

                    firstLines[cartesianIndex] = new NewDataLine(shape);
                    rectangles.AddLast(shape);
                }
            }

            foreach (var action in propertiesBeforeAdding)
            {
                action.Invoke();
            }

            return rectangles
                .OrderBy(x => x.Y)
                .SplitWithPrevious(
                    (previous, current) => (previous.X != current.X || previous.Width != current.Width || previous.Y + 1 != current.Y)
                )
                .Select(
                    rectangles => new ImmutableRectangle(
                        rectangles.First().Offset,
                        new ImmutableVector(rectangles.First().Width, rectangles.Count)
                    )
                )
                .ToArray();
        }

        /// <summary>
        /// Computes a line's slot as a mixed-radix number. Each member's position is weighted by
        /// the product of the sizes of the dimensions after it. Example: sizes [2,3] and positions
        /// [1,2] give 1×3+2×1=5.
        /// </summary>
        private static int GetCartesianIndex(
            IEnumerable<DorriliaReferenceCell> dorriliaRefCells,
            IEnumerable<Dictionary<long, int>> indexedMetaData)
        {
            // A line whose cell count differs from the number of dimensions cannot be placed, so
            // -1 is returned.
            if (dorriliaRefCells.Count() != indexedMetaData.Count())
            {
                return -1;
            }

            // Pairs the cells with the dimensions in order. A member missing from its dimension
            // contributes -1 as its position.
            var indices = dorriliaRefCells.Zip(
                indexedMetaData,
                (cell, dataLine) => dataLine.ContainsKey(cell.Value)
                    ? dataLine[cell.Value]
                    : -1
            )
            .ToArray();

            // Accumulates the weighted positions; the last dimension has weight 1.
            var i = 0;
            for (var d = 0; d < indices.Length; d++)
            {
                // The weight is recomputed for each dimension by multiplying the sizes of all
                // later dimensions.
                i += (indices[d] * indexedMetaData.Skip(d + 1).Aggregate(1, (total, next) => total * next.Count));
            }

            return i;
        }

        /// <summary>
        /// Lists every combination that uses at least one added member, each combination only once.
        /// Each added member is fixed in its own dimension, and the product is taken over the other
        /// dimensions.
        /// </summary>
        private static IEnumerable<IEnumerable<DorriliaReferenceCell>> GetCartesiansOfAdded(
            ISheet sheet,
            IEnumerable<IList<IDimensionMetaData>> allMetaData,
            IEnumerable<IDimensionMetaData> addedMetaData
        )
        {
            // Copies each dimension into its own set, so the removals below do not change
            // allMetaData.
            var hashedMetaData = allMetaData
                .Select(
                    x => x.ToHashSet()
                )
                .ToArray();

            // Example: A={a1,a2}, B={b1,b2} with a2 and b2 added. a2 gives (a2,b1) and (a2,b2). a2
            // is then removed from A, so b2 gives only (a1,b2), and (a2,b2) is not produced twice.
            return
                addedMetaData
                    .SelectMany(
                        added =>
                            hashedMetaData
                                .Select(
                                    x =>
                                    {
                                        // The dimension that holds the added member is reduced to
                                        // that member alone for this combination.
                                        if (x.Contains(added))
                                        {
                                            // Removing the member stops later added members from
                                            // rebuilding combinations that include it. These sets
                                            // are shared by every added member.
                                            x.Remove(added);
                                            return new[] { added };
                                        }

                                        return x.AsEnumerable();
                                    }
                                )
                                .CartesianProduct()
                                .Select(
                                    line => line.Select(data => new DorriliaReferenceCell(sheet, data))
                                )
                                .ToArray()
                    );
        }

        /// <summary>
        /// Returns the nearest filled slot below startingIndex, or -1 if there is none.
        /// </summary>
        private static int IndexOfPreviousLine(IDataLine[] excelArray, int startingIndex)
        {
            for (var i = startingIndex - 1; i >= 0; i--)
            {
                if (excelArray[i] != null)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Returns the nearest filled slot above startingIndex, or -1 if there is none.
        /// </summary>
        private static int IndexOfNextLine(IDataLine[] excelArray, int startingIndex)
        {
            for (var i = startingIndex + 1; i < excelArray.Length; i++)
            {
                if (excelArray[i] != null)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Lazily fits a line to exactly totalLength cells. Example: two cells with length 4 give
        /// both cells plus two null cells; five cells with length 3 give the first three.
        /// </summary>
        private static IEnumerable<ICell> PadLine(IEnumerable<ICell> line, int totalLength, ISheet sheet)
        {
            var i = 0;
            foreach (var cell in line)
            {
                yield return cell;
                if (++i >= totalLength)
                {
                    break;
                }
            }

            // Pads with null cells until the requested length is reached.
            while (i++ < totalLength)
            {
                yield return new NullCell(sheet);
            }
        }

        /// <summary>
        /// A slot entry used during insertion: either a line already on the sheet, or a line
        /// planned in this pass that has a shape but no cell line yet.
        /// </summary>
        private interface IDataLine
        {
            ImmutableRectangle Shape { get; }
            ICellLine CellLine { get; }
        }

        /// <summary>
        /// Wraps a real line. Its shape is read from the line on first use, and the insert methods
        /// read it before any deferred edit runs, so it reflects the layout from before the edits.
        /// </summary>
        private struct ExistingDataLine : IDataLine
        {
            public ExistingDataLine(ICellLine cellLine)
            {
                CellLine = cellLine;
                shape = null;
            }

            /// <summary>
            /// Cached rectangle. The slot arrays hold these structs boxed through the interface, so
            /// the cached value lasts for the life of the boxed entry.
            /// </summary>
            private ImmutableRectangle? shape;

            public ICellLine CellLine { get; }

            /// <summary>
            /// Computes and stores the rectangle the first time it is read, and later reads return
            /// the stored value.
            /// </summary>
            public ImmutableRectangle Shape => shape ?? (shape = CellLine.ToRectangle()).Value;
        }

        /// <summary>
        /// A placeholder for a planned line: it carries only the rectangle the line will occupy.
        /// </summary>
        private struct NewDataLine : IDataLine
        {
            public NewDataLine(ImmutableRectangle shape)
            {
                Shape = shape;
            }

            public ImmutableRectangle Shape { get; }

            /// <summary>
            /// A planned line has no cell line yet, so the deferred actions must replace it with an
            /// ExistingDataLine before anything reads CellLine.
            /// </summary>
            ICellLine IDataLine.CellLine => throw new InvalidOperationException();
        }

        #endregion

        #endregion

        #endregion

        #region GenericExtensions

        /// <summary>
        /// Returns true for the status codes listed in the first group and false for any other
        /// value.
        /// </summary>
        public static bool IsSuccess(this HttpStatusCode statusCode)
        {
            var isSuccess = false;
            // The result stays false unless a case in the first group matches.
            switch (statusCode)
            {
                case HttpStatusCode.Continue:
                case HttpStatusCode.SwitchingProtocols:
                case HttpStatusCode.OK:
                case HttpStatusCode.Created:
                case HttpStatusCode.Accepted:
                case HttpStatusCode.NonAuthoritativeInformation:
                case HttpStatusCode.NoContent:
                case HttpStatusCode.ResetContent:
                case HttpStatusCode.PartialContent:
                case HttpStatusCode.MultipleChoices:
                case HttpStatusCode.MovedPermanently:
                case HttpStatusCode.Found:
                case HttpStatusCode.SeeOther:
                case HttpStatusCode.NotModified:
                case HttpStatusCode.TemporaryRedirect:
                case HttpStatusCode.Unauthorized:
                case HttpStatusCode.Unused:
                case HttpStatusCode.PaymentRequired:
                    isSuccess = true;
                    break;

                case HttpStatusCode.UseProxy:
                case HttpStatusCode.BadRequest:
                case HttpStatusCode.Forbidden:
                case HttpStatusCode.NotFound:
                case HttpStatusCode.MethodNotAllowed:
                case HttpStatusCode.NotAcceptable:
                case HttpStatusCode.ProxyAuthenticationRequired:
                case HttpStatusCode.RequestTimeout:
                case HttpStatusCode.Conflict:
                case HttpStatusCode.Gone:
                case HttpStatusCode.LengthRequired:
                case HttpStatusCode.PreconditionFailed:
                case HttpStatusCode.RequestEntityTooLarge:
                case HttpStatusCode.RequestUriTooLong:
                case HttpStatusCode.UnsupportedMediaType:
                case HttpStatusCode.RequestedRangeNotSatisfiable:
                case HttpStatusCode.ExpectationFailed:
                case HttpStatusCode.UpgradeRequired:
                case HttpStatusCode.InternalServerError:
                case HttpStatusCode.NotImplemented:
                case HttpStatusCode.BadGateway:
                case HttpStatusCode.ServiceUnavailable:
                case HttpStatusCode.GatewayTimeout:
                case HttpStatusCode.HttpVersionNotSupported:
                // The codes listed here and any value not listed above all leave the result false.
                default:
                    break;
            }

            return isSuccess;
        }

        #endregion
    }
}
