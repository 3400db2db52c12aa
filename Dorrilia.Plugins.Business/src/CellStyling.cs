/*
 * Sets fonts, indentation, colours and borders on spreadsheet header and data cells from the
 * dimension members and line items attached to them as metadata. ApplyHeaderStyling walks a range
 * one line at a time and restyles each DorriliaReferenceCell from its metadata. It then groups
 * neighbouring cells by their reference value and outlines each group through LineToArray2dView
 * and SetBorderOutline. Finally it hands the last line's reference cells to
 * ApplyOuterMostHeaderStyling. ApplyDataStyling picks the four borders of a single data cell from
 * its last row and last column metadata entries, and ApplyWritableStyling picks one of two
 * colours. Every change builds a new CellStyle from the cell's current style and assigns it back,
 * so the order of calls decides what each later call starts from.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Dorrilia.CoreLib.Collections.Generic2d;
using Dorrilia.CoreLib.Linq;
using Dorrilia.CoreLib.Maths2d;
using Dorrilia.Plugins.Business.Cell;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Spreadsheet.Cell;
using Dorrilia.Spreadsheet.Cell.Styling;
using Dorrilia.Spreadsheet.Range;

namespace Dorrilia.Plugins.Business
{
    /// <summary>
    /// Holds only static methods and no fields, so nothing is kept between calls and each method
    /// acts on the cells it is handed.
    /// </summary>
    public static class CellStyling
    {
        /// <summary>
        /// Restyles the header cells of a range in place, one line at a time, in the given
        /// orientation. On each line it first styles the reference cells from their metadata. It
        /// then outlines each group of neighbouring cells with borderLineStyle (Sweet unless given)
        /// and turns later styled cells in a group white. After the loop it adds the outer-edge
        /// borders. Cells that are not DorriliaReferenceCell skip the metadata step but can still
        /// get borders or the white colour if they have a style.
        /// </summary>
        public static void ApplyHeaderStyling(
            this ICellRange range,
            IteratorOrientation iteratorOrientation,
            BorderLineStyle borderLineStyle = BorderLineStyle.Sweet)
        {
            // The range is dereferenced at once to build the lines, so a null range is rejected
            // here before any cell is touched.
            if (range == null)
            {
                throw new ArgumentNullException(nameof(range));
            }

            // Row walks the range row by row; any other orientation walks it column by column. The
            // same value also chooses between the Row bolding and the Column indentation rules
            // further down.
            var cellLines = iteratorOrientation == IteratorOrientation.Row
                ? range.GetRowEnumerable()
                : range.GetColumnEnumerable();
            // True when the range has at least two lines, e.g. a header two rows deep. It is
            // computed by a separate pass over cellLines before the main loop, and it is only used
            // to decide the thick bottom border of top-level parent members in
            // ApplyOuterMostHeaderStyling.
            var isNested = cellLines.Skip(1).Any();

            // Reassigned on every line to a lazy query over that line. After the loop it therefore
            // yields the reference cells of the last line only. For a range with no lines it stays
            // empty, and the final loop does nothing.
            var refs = Enumerable.Empty<DorriliaReferenceCell>();
            // Carries the groups found on the previous line into the next iteration; null marks
            // that the current line is the first one.
            IEnumerable<IList<PositionedCell>> splitGroups = null;
            foreach (var cellLine in cellLines)
            {
                // Get Reference Cells In This Dimension
                refs = cellLine.Select(x => x.Cell).OfType<DorriliaReferenceCell>();
                // The new style is built up in the local variable through successive CellStyle
                // constructions, each from the previous result, and written back once at the end.
                // Each rule below therefore starts from what the earlier rules produced for the
                // same cell.
                foreach (var refCell in refs)
                {
                    // Get Style From This
                    var style = refCell.Style;

                    // Apply Style According To Meta Data Meanings
                    if (iteratorOrientation == IteratorOrientation.Row)
                    {
                        // Set "Row" Heading
                        style = new CellStyle(
                            style,
                            font: new Font(CellStyle.Default.Font, FontStyle.Bold),
                            color: null,
                            leftBorder: null,
                            topBorder: null,
                            rightBorder: null,
                            bottomBorder: null,
                            leftIndentation: null,
                            wrapping: null,
                            contentAlignment: null);
                    }
                    else
                    {
                        // For a dimension member on a column walk, indentation is depth minus one:
                        // depth 1 gives 0, depth 3 gives 2. Parent members (not leaf) are also
                        // made bold, while leaf members keep their font.
                        if (refCell.MetaData is DimensionMember dimensionMember)
                        {
                            // Set Different Indentation Values Per MemberType
                            if (iteratorOrientation == IteratorOrientation.Column)
                            {
                                style = new CellStyle(
                                    style,
                                    font: null,
                                    color: null,
                                    leftBorder: null,
                                    topBorder: null,
                                    rightBorder: null,
                                    bottomBorder: null,
                                    leftIndentation: dimensionMember.Depth - 1,
                                    wrapping: null,
                                    contentAlignment: null);
                            }

                            // This runs after the indentation step, so a parent member on a column
                            // walk ends up both indented and bold.
                            if (!dimensionMember.IsLeaf)
                            {
                                // Parent Members Are Bold
                                style = new CellStyle(
                                    style,
                                    font: new Font(CellStyle.Default.Font, FontStyle.Bold),
                                    color: null,
                                    leftBorder: null,
                                    topBorder: null,
                                    rightBorder: null,
                                    bottomBorder: null,
                                    leftIndentation: null,
                                    wrapping: null,
                                    contentAlignment: null);
                            }
                        }

                        // Two switches apply in turn. The first runs only on a column walk and
                        // sets indentation or bold; the second changes the font on any walk that
                        // is not Row. Traced: TextTime gets indentation 1 then bold, Italic gets
                        // indentation 2 then italic, Formula gets no indentation but bold, and
                        // Time gets indentation 1 only.
                        if (refCell.MetaData is LineItem lineItem)
                        {
                            // Set Different Indentation Values Per MemberType
                            if (iteratorOrientation == IteratorOrientation.Column)
                            {
                                // Styles without a case here, such as Formula, keep whatever
                                // indentation the cell already had.
                                switch (lineItem.Style)
                                {
                                    case Style.Normal:
                                        style = new CellStyle(
                                            style,
                                            font: null,
                                            color: null,
                                            leftBorder: null,
                                            topBorder: null,
                                            rightBorder: null,
                                            bottomBorder: null,
                                            leftIndentation: 2,
                                            wrapping: null,
                                            contentAlignment: null);

                                        break;

                                    // Bold gets the bold font but no indentation, and it has no
                                    // case in the second switch, so this is its only change.
                                    case Style.Bold:
                                        style = new CellStyle(
                                            style,
                                            font: new Font(CellStyle.Default.Font, FontStyle.Bold),
                                            color: null,
                                            leftBorder: null,
                                            topBorder: null,
                                            rightBorder: null,
                                            bottomBorder: null,
                                            leftIndentation: null,
                                            wrapping: null,
                                            contentAlignment: null);

                                        break;

                                    // Time and TextTime share indentation 1, while Normal, Italic
                                    // and ForceCellText use 2.
                                    case Style.Time:
                                    case Style.TextTime:
                                        style = new CellStyle(
                                            style,
                                            font: null,
                                            color: null,
                                            leftBorder: null,
                                            topBorder: null,
                                            rightBorder: null,
                                            bottomBorder: null,
                                            leftIndentation: 1,
                                            wrapping: null,
                                            contentAlignment: null);

                                        break;

                                    case Style.Italic:
                                    case Style.ForceCellText:
                                        style = new CellStyle(
                                            style,
                                            font: null,
                                            color: null,
                                            leftBorder: null,
                                            topBorder: null,
                                            rightBorder: null,
                                            bottomBorder: null,
                                            leftIndentation: 2,
                                            wrapping: null,
                                            contentAlignment: null);

                                        break;
                                }
                            }

                            // Unlike the switch above, this one is not limited to column walks.
                            // Normal, Bold and Time pass through it unchanged.
                            switch (lineItem.Style)
                            {
                                case Style.Normal:
                                    break;

                                case Style.Formula:
                                case Style.TextTime:
                                case Style.ForceCellText:
                                    style = new CellStyle(
                                        style,
                                        font: new Font(CellStyle.Default.Font, FontStyle.Bold),
                                        color: null,
                                        leftBorder: null,
                                        topBorder: null,
                                        rightBorder: null,
                                        bottomBorder: null,
                                        leftIndentation: null,
                                        wrapping: null,
                                        contentAlignment: null);

                                    break;

                                // Like the bold fonts in this method, the italic font is derived
                                // from CellStyle.Default.Font and not from the cell's current
                                // font.
                                case Style.Italic:
                                    style = new CellStyle(
                                        style,
                                        font: new Font(CellStyle.Default.Font, FontStyle.Italic),
                                        color: null,
                                        leftBorder: null,
                                        topBorder: null,
                                        rightBorder: null,
                                        bottomBorder: null,
                                        leftIndentation: null,
                                        wrapping: null,
                                        contentAlignment: null);

                                    break;
                            }
                        }
                    }

                    // This is the only write per reference cell in the metadata step; the border
                    // and colour steps below read this result from the cells.
                    refCell.Style = style;
                }

                // Add Fat Border For Separating Headers
                if (splitGroups == null)
                {
                    // For the first line, cells are split by a predicate that returns true where a
                    // cell's reference Value differs from its predecessor's. For a line with
                    // values A, A, B, the predicate returns false at the second A and true at B. A
                    // cell that is not a DorriliaReferenceCell yields null, so two such neighbours
                    // compare equal.
                    splitGroups = cellLine.SplitWithPrevious(
                        (previous, current) =>
                        {
                            var previousRefId = (previous.Cell as DorriliaReferenceCell)?.Value;
                            var currentRefId = (current.Cell as DorriliaReferenceCell)?.Value;
                            return previousRefId != currentRefId;
                        });
                }
                else
                {
                    // Later lines use the same predicate, but the previous line's groups are
                    // passed in as well. The result then replaces splitGroups, so each line sees
                    // the grouping of the line before it.
                    splitGroups = cellLine.SplitWithPreviousAcknowledgeAnother(
                        splitGroups,
                        (previous, current) =>
                        {
                            var previousRefId = (previous.Cell as DorriliaReferenceCell)?.Value;
                            var currentRefId = (current.Cell as DorriliaReferenceCell)?.Value;
                            return previousRefId != currentRefId;
                        });
                }

                // Apply Outline Border Per Cell Group
                foreach (var cellView in splitGroups.Select(cellGroup =>
                    LineToArray2dView(cellGroup, iteratorOrientation)))
                {
                    // Draws the borderLineStyle outline around the whole group, not around each
                    // cell.
                    SetBorderOutline(cellView, borderLineStyle);

                    // Set White Color For Every Styled Cell But The First
                    foreach (var positionedCell in cellView.GetEnumerable(IteratorOrientation.Row).Where(x => x.HasStyle)
                        .Skip(1))
                    {
                        var style = positionedCell.Style;
                        positionedCell.Style = new CellStyle(
                            style,
                            font: null,
                            color: Color.White,
                            leftBorder: null,
                            topBorder: null,
                            rightBorder: null,
                            bottomBorder: null,
                            leftIndentation: null,
                            wrapping: null,
                            contentAlignment: null);
                    }
                }
            }

            // Add Stylings For Reference Cells Next To Outmost Header Cells
            foreach (var refCell in refs)
            {
                // Runs once after all lines are styled and outlined, and only on the last line's
                // reference cells. A Row walk passes MetaDataPosition.Column and any other walk
                // passes Row, together with the nesting flag found above.
                ApplyOuterMostHeaderStyling(
                    refCell,
                    iteratorOrientation == IteratorOrientation.Row
                        ? MetaDataPosition.Column
                        : MetaDataPosition.Row,
                    isNested);
            }
        }

        /// <summary>
        /// Sets all four borders of one data cell. Only the last Row entry and the last Column
        /// entry of metaData count: the row entry decides top and bottom, the column entry decides
        /// left and right. Traced: a depth-1 parent member as the row entry and a Formula line item
        /// as the column entry give Thick on all four sides.
        /// </summary>
        public static void ApplyDataStyling(
            IStyledCell styledCell,
            IEnumerable<(IDimensionMetaData, MetaDataPosition)> metaData)
        {
            // Add Fat Border For Each Data Cell Touching A Boundary
            var outerMostRow =
                metaData.LastOrDefault(x => x.Item2 == MetaDataPosition.Row).Item1;
            // Both sides start as NoBorder. Metadata kinds or styles without a case leave them
            // that way, e.g. line items styled Bold, Time or Italic, leaf dimension members, and
            // any other metadata type.
            var topBorderStyle = BorderLineStyle.NoBorder;
            var bottomBorderStyle = BorderLineStyle.NoBorder;
            switch (outerMostRow)
            {
                case LineItem lineItem:
                    switch (lineItem.Style)
                    {
                        case Style.Normal:
                            break;

                        case Style.TextTime:
                        case Style.ForceCellText:
                            bottomBorderStyle = BorderLineStyle.Sweet;
                            break;

                        // Formula rows get a thick frame above and below.
                        case Style.Formula:
                            topBorderStyle = BorderLineStyle.Thick;
                            bottomBorderStyle = BorderLineStyle.Thick;
                            break;
                    }

                    break;

                // A parent at depth 1 gets thick top and bottom, a deeper parent only a Sweet
                // bottom, and a leaf member nothing.
                case DimensionMember dimensionMember:
                    if (!dimensionMember.IsLeaf)
                    {
                        if (dimensionMember.Depth == 1)
                        {
                            topBorderStyle = BorderLineStyle.Thick;
                            bottomBorderStyle = BorderLineStyle.Thick;
                        }
                        else
                        {
                            bottomBorderStyle = BorderLineStyle.Sweet;
                        }
                    }

                    break;

                // With no row metadata, both horizontal sides get Sweet.
                case null:
                    topBorderStyle = BorderLineStyle.Sweet;
                    bottomBorderStyle = BorderLineStyle.Sweet;
                    break;
            }

            var outerMostColumn =
                metaData.LastOrDefault(x => x.Item2 == MetaDataPosition.Column).Item1;
            var righBorderStyle = BorderLineStyle.NoBorder;
            var leftBorderStyle = BorderLineStyle.NoBorder;
            // Mirrors the row switch on the vertical sides, with right taking the place of bottom
            // and left the place of top.
            switch (outerMostColumn)
            {
                case LineItem lineItem:
                    switch (lineItem.Style)
                    {
                        case Style.Normal:
                            break;

                        case Style.TextTime:
                        case Style.ForceCellText:
                            righBorderStyle = BorderLineStyle.Sweet;
                            break;

                        case Style.Formula:
                            righBorderStyle = BorderLineStyle.Thick;
                            leftBorderStyle = BorderLineStyle.Thick;
                            break;
                    }

                    break;

                case DimensionMember dimensionMember:
                    if (!dimensionMember.IsLeaf)
                    {
                        if (dimensionMember.Depth == 1)
                        {
                            leftBorderStyle = BorderLineStyle.Thick;
                            righBorderStyle = BorderLineStyle.Thick;
                        }
                        else
                        {
                            righBorderStyle = BorderLineStyle.Sweet;
                        }
                    }

                    break;

                // Unlike the row case, missing column metadata sets only the right side, not the
                // left.
                case null:
                    righBorderStyle = BorderLineStyle.Sweet;
                    break;
            }

            // All four border arguments carry a value here, NoBorder included, whereas the other
            // calls in this file pass null for sides they do not choose. Traced: a deeper parent
            // member as the row entry with no column entry gives bottom Sweet, right Sweet, and
            // top and left NoBorder.
            styledCell.Style = new CellStyle(
                styledCell.Style,
                font: null,
                color: null,
                leftBorder: leftBorderStyle,
                topBorder: topBorderStyle,
                rightBorder: righBorderStyle,
                bottomBorder: bottomBorderStyle);
        }

        /// <summary>
        /// Changes only the colour: CellStyle.ColorWritable when isWritable is true, otherwise
        /// CellStyle.ColorNonWritable. All other arguments are null.
        /// </summary>
        public static void ApplyWritableStyling(IStyledCell styledCell, bool isWritable)
        {
            styledCell.Style = new CellStyle(
                styledCell.Style,
                font: null,
                color: isWritable
                    ? CellStyle.ColorWritable
                    : CellStyle.ColorNonWritable,
                leftBorder: null,
                topBorder: null,
                rightBorder: null,
                bottomBorder: null,
                leftIndentation: null,
                wrapping: null,
                contentAlignment: null);
        }

        /// <summary>
        /// Adds the outer-edge styling to one header cell for the given axis. The line item rules
        /// and the dimension member rules are checked one after the other. On the same axis, the
        /// sides largely match what ApplyDataStyling gives data cells: TextTime or ForceCellText
        /// gets a right Sweet border on Column and a bottom Sweet border on Row in both methods.
        /// Normal line items and leaf members get nothing here.
        /// </summary>
        public static void ApplyOuterMostHeaderStyling(
            DorriliaReferenceCell headerCell,
            MetaDataPosition metaDataPosition,
            bool nested)
        {
            // Handle Different Stylings For Line Items Based On Their Inner Types
            if (headerCell.MetaData is LineItem lineItem)
                switch (lineItem.Style)
                {
                    // Bold, Time and Italic change the cell only on the Row position, where the
                    // twelfth positional argument gets 22, 20 or 19 respectively and every other
                    // argument is null. On Column they leave the cell as it is.
                    case Style.Bold:
                        if (metaDataPosition == MetaDataPosition.Row)
                        {
                            headerCell.Style = new CellStyle(
                                headerCell.Style,
                                null,
                                null,
                                null,
                                null,
                                null,
                                null,
                                null,
                                null,
                                null,
                                null,
                                22);
                        }

                        break;

                    case Style.Time:
                        if (metaDataPosition == MetaDataPosition.Row)
                        {
                            headerCell.Style = new CellStyle(
                                headerCell.Style,
                                null,
                                null,
                                null,
                                null,
                                null,
                                null,
                                null,
                                null,
                                null,
                                null,
                                20);
                        }

                        break;

                    case Style.Italic:
                        if (metaDataPosition == MetaDataPosition.Row)
                        {
                            headerCell.Style = new CellStyle(
                                headerCell.Style,
                                null,
                                null,
                                null,
                                null,
                                null,
                                null,
                                null,
                                null,
                                null,
                                null,
                                19);
                        }

                        break;

                    // Formula gets a thick right border on Column only, while its data cells on
                    // that axis get thick left and right.
                    case Style.Formula:
                        if (metaDataPosition == MetaDataPosition.Column)
                        {
                            headerCell.Style = new CellStyle(
                                headerCell.Style,
                                font: null,
                                color: null,
                                leftBorder: null,
                                topBorder: null,
                                rightBorder: BorderLineStyle.Thick,
                                bottomBorder: null,
                                leftIndentation: null,
                                wrapping: null,
                                contentAlignment: null);
                        }

                        break;

                    // This is the only line item case that changes the cell on both axes, choosing
                    // the right side for Column and the bottom side for Row.
                    case Style.TextTime:
                    case Style.ForceCellText:
                        if (metaDataPosition == MetaDataPosition.Column)
                        {
                            headerCell.Style = new CellStyle(
                                headerCell.Style,
                                font: null,
                                color: null,
                                leftBorder: null,
                                topBorder: null,
                                rightBorder: BorderLineStyle.Sweet,
                                bottomBorder: null,
                                leftIndentation: null,
                                wrapping: null,
                                contentAlignment: null);
                        }
                        else
                        {
                            headerCell.Style = new CellStyle(
                                headerCell.Style,
                                font: null,
                                color: null,
                                leftBorder: null,
                                topBorder: null,
                                rightBorder: null,
                                bottomBorder: BorderLineStyle.Sweet,
                                leftIndentation: null,
                                wrapping: null,
                                contentAlignment: null);
                        }

                        break;
                }

            // Handle Different Stylings For Parent Dimension Members Based On Their Depth
            if (headerCell.MetaData is DimensionMember dimensionMember && !dimensionMember.IsLeaf)
            {
                // A depth-1 parent on Column gets thick left and right and returns. On Row it gets
                // a thick bottom only when nested, meaning the header range had at least two
                // lines; a one-line header leaves it unchanged.
                if (dimensionMember.Depth == 1)
                {
                    if (metaDataPosition == MetaDataPosition.Column)
                    {
                        headerCell.Style = new CellStyle(
                            headerCell.Style,
                            font: null,
                            color: null,
                            leftBorder: BorderLineStyle.Thick,
                            topBorder: null,
                            rightBorder: BorderLineStyle.Thick,
                            bottomBorder: null,
                            leftIndentation: null,
                            wrapping: null,
                            contentAlignment: null);

                        return;
                    }

                    if (nested)
                    {
                        headerCell.Style = new CellStyle(
                            headerCell.Style,
                            font: null,
                            color: null,
                            leftBorder: null,
                            topBorder: null,
                            rightBorder: null,
                            bottomBorder: BorderLineStyle.Thick,
                            leftIndentation: null,
                            wrapping: null,
                            contentAlignment: null);

                        return;
                    }
                }
                else
                {
                    // A deeper parent gets a Sweet right border on Column and nothing on Row.
                    if (metaDataPosition == MetaDataPosition.Column)
                    {
                        headerCell.Style = new CellStyle(
                            headerCell.Style,
                            font: null,
                            color: null,
                            leftBorder: null,
                            topBorder: null,
                            rightBorder: BorderLineStyle.Sweet,
                            bottomBorder: null,
                            leftIndentation: null,
                            wrapping: null,
                            contentAlignment: null);
                    }
                }
            }
        }

        /// <summary>
        /// Draws an outline around a view in four passes: top row, left column, bottom row, right
        /// column. The indexer takes row then column, so cellView[0, h] walks the top edge. Each
        /// pass sets only the sides it names and passes null for the rest. Cells whose HasStyle is
        /// false are skipped in every pass. Corners are visited by two passes; e.g. the top-left
        /// cell gets left and top in both the top pass and the left pass.
        /// </summary>
        private static void SetBorderOutline<T>(
            Array2dView<T> cellView,
            BorderLineStyle borderLineStyle)
            where T : ICell
        {
            // Top edge: the first cell gets left and top, the last gets top and right, and cells
            // in between get top. With a width of 1, the h == 0 branch is checked first, so this
            // pass gives the only cell left and top but not right.
            for (var h = 0; h < cellView.Width; h++)
            {
                var cell = cellView[0, h];
                if (!cell.HasStyle)
                {
                    continue;
                }

                // The same cell is read again and cast to IStyledCell so its Style can be written.
                var styledCell = cellView[0, h] as IStyledCell;
                if (h == 0)
                {
                    // First Cell Should Set Both Top And Left Borders
                    styledCell.Style = new CellStyle(
                        styledCell.Style,
                        font: null,
                        color: null,
                        leftBorder: borderLineStyle,
                        topBorder: borderLineStyle,
                        rightBorder: null,
                        bottomBorder: null);
                }
                else if (h == cellView.Width - 1)
                {
                    // Last Cell Should Set Both Top And Right Border
                    styledCell.Style = new CellStyle(
                        styledCell.Style,
                        font: null,
                        color: null,
                        leftBorder: null,
                        topBorder: borderLineStyle,
                        rightBorder: borderLineStyle,
                        bottomBorder: null);
                }
                else
                {
                    // Middle Cell Should Set Top Border
                    styledCell.Style = new CellStyle(
                        styledCell.Style,
                        font: null,
                        color: null,
                        leftBorder: null,
                        topBorder: borderLineStyle,
                        rightBorder: null,
                        bottomBorder: null);
                }
            }

            // Left edge: the first cell gets left and top, the last gets left and bottom, and
            // cells in between get left. In a one-row view this pass reaches only the first cell.
            for (var v = 0; v < cellView.Height; v++)
            {
                var cell = cellView[v, 0];
                if (!cell.HasStyle)
                {
                    continue;
                }

                var styledCell = cellView[v, 0] as IStyledCell;
                if (v == 0)
                {
                    // First Cell Should Set Both Top And Left Borders
                    styledCell.Style = new CellStyle(
                        styledCell.Style,
                        font: null,
                        color: null,
                        leftBorder: borderLineStyle,
                        topBorder: borderLineStyle,
                        rightBorder: null,
                        bottomBorder: null);
                }
                else if (v == cellView.Height - 1)
                {
                    // Last Cell Should Set Both Left And Bottom Border
                    styledCell.Style = new CellStyle(
                        styledCell.Style,
                        font: null,
                        color: null,
                        leftBorder: borderLineStyle,
                        topBorder: null,
                        rightBorder: null,
                        bottomBorder: borderLineStyle);
                }
                else
                {
                    // Middle Cell Should Set Left Border
                    styledCell.Style = new CellStyle(
                        styledCell.Style,
                        font: null,
                        color: null,
                        leftBorder: borderLineStyle,
                        topBorder: null,
                        rightBorder: null,
                        bottomBorder: null);
                }
            }

            // Bottom edge, which in a one-row view is the same row as the top edge. The first cell
            // of such a view is therefore written again, this time with left and bottom.
            for (var h = 0; h < cellView.Width; h++)
            {
                var cell = cellView[cellView.Height - 1, h];
                if (!cell.HasStyle)
                {
                    continue;
                }

                var styledCell = cellView[cellView.Height - 1, h] as IStyledCell;
                if (h == 0)
                {
                    // First Cell Should Set Both Left And Bottom Border Only
                    styledCell.Style = new CellStyle(
                        styledCell.Style,
                        font: null,
                        color: null,
                        leftBorder: borderLineStyle,
                        topBorder: null,
                        rightBorder: null,
                        bottomBorder: borderLineStyle);
                }
                else if (h == cellView.Width - 1)
                {
                    // Last Cell Should Set Both Right And Bottom Border
                    styledCell.Style = new CellStyle(
                        styledCell.Style,
                        font: null,
                        color: null,
                        leftBorder: null,
                        topBorder: null,
                        rightBorder: borderLineStyle,
                        bottomBorder: borderLineStyle);
                }
                else
                {
                    // Middle Cell Should Set Bottom Border Only
                    styledCell.Style = new CellStyle(
                        styledCell.Style,
                        font: null,
                        color: null,
                        leftBorder: null,
                        topBorder: null,
                        rightBorder: null,
                        bottomBorder: borderLineStyle);
                }
            }

            // Right edge: the first cell gets top and right, the last gets right and bottom, and
            // cells in between get right. This is where the single cell of a one-wide view gets
            // its right side.
            for (var v = 0; v < cellView.Height; v++)
            {
                var cell = cellView[v, cellView.Width - 1];
                if (!cell.HasStyle)
                {
                    continue;
                }

                var styledCell = cellView[v, cellView.Width - 1] as IStyledCell;
                if (v == 0)
                {
                    // First Cell Should Set Both Top And Right Border Only
                    styledCell.Style = new CellStyle(
                        styledCell.Style,
                        font: null,
                        color: null,
                        leftBorder: null,
                        topBorder: borderLineStyle,
                        rightBorder: borderLineStyle,
                        bottomBorder: null);
                }
                else if (v == cellView.Height - 1)
                {
                    // Last Cell Should Set Both Right And Bottom Border
                    styledCell.Style = new CellStyle(
                        styledCell.Style,
                        font: null,
                        color: null,
                        leftBorder: null,
                        topBorder: null,
                        rightBorder: borderLineStyle,
                        bottomBorder: borderLineStyle);
                }
                else
                {
                    // Middle Cell Should Set Right Border Only
                    styledCell.Style = new CellStyle(
                        styledCell.Style,
                        font: null,
                        color: null,
                        leftBorder: null,
                        topBorder: null,
                        rightBorder: borderLineStyle,
                        bottomBorder: null);
                }
            }
        }

        /// <summary>
        /// Builds the view without copying the list: the accessor reads source by index whenever a
        /// cell is requested. A Row line ignores the y index and reads source[x], with the size
        /// vector (Count, 1). Any other orientation ignores x and reads source[y], with the
        /// components swapped. Both views start at ImmutableVector.Zero.
        /// </summary>
        private static Array2dView<T> LineToArray2dView<T>(IList<T> source, IteratorOrientation iteratorOrientation)
        {
            return iteratorOrientation != IteratorOrientation.Row ?
                new Array2dView<T>(
                    (y, x) => source[y],
                    ImmutableVector.Zero,
                    new ImmutableVector(1, source.Count)) :
                new Array2dView<T>(
                    (y, x) => source[x],
                    ImmutableVector.Zero,
                    new ImmutableVector(source.Count, 1));
        }
    }
}
