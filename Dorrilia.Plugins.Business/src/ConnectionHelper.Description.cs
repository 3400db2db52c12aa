/*
 * Writes and removes the one-column block of text that describes a connection, kept as a named
 * range on the sheet. Both write methods read the connection's row, column and description ranges
 * and size the block to a fixed header plus one row per active page member. They then make the
 * sheet match that size by inserting, deleting or clearing rows, saving the sheet after each
 * insert or delete. Next they store the range, fill it with text cells and write those cells
 * through the cell repository. Each returns the range and the vertical shift it applied, so
 * callers can move content below; the removal method returns the shift it caused and drops the
 * range.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Dorrilia.CoreLib.Maths2d;
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Integrations.Connection;
using Dorrilia.Plugins.Business.Exceptions;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Spreadsheet.Cell;
using Dorrilia.Spreadsheet.Excel.Cell;
using Dorrilia.Spreadsheet.Range;
using Dorrilia.Spreadsheet.Repository;
using Dorrilia.Spreadsheet.Sheet;

namespace Dorrilia.Plugins.Business
{
    public static partial class ConnectionHelper
    {
        /// <summary>
        /// Builds or resizes the description block and fills it with text. The returned vector is
        /// the number of rows added (positive) or removed (negative) at the block, and it is zero
        /// when cells were only cleared or the size did not change.
        /// </summary>
        internal static async Task<(NamedIndexedRange, ImmutableVector)> WriteConnectionDescription(DorriliaConnection connection, ISheet sheet,
                                                                                        ISheetRepository sheetRepo, INamedRangeRepository rangeRepo, ICellRepository cellrepo,
                                                                                        IWorkbookSettings settings, ImmutableVector? startingCell = null)
        {
            if (connection == null)
                throw new ArgumentNullException(nameof(connection));
            if (sheet == null)
                throw new ArgumentNullException(nameof(sheet));
            if (sheetRepo == null)
                throw new ArgumentNullException(nameof(sheetRepo));
            if (rangeRepo == null)
                throw new ArgumentNullException(nameof(rangeRepo));
            if (cellrepo == null)
                throw new ArgumentNullException(nameof(cellrepo));
            if (settings == null)
                throw new ArgumentNullException(nameof(settings));
            var descriptionWidth = 1;
            // The header rows come first; page-member lines start at this offset inside the block.
            var descriptionMinHeight = connection.MinimumDescriptionHeight;

            // The row and column ranges are required only when no starting cell is given, because
            // their X and Y anchor a new block and the delete test below uses them.
            var rowRangeResult = await rangeRepo.Read(connection.GetRowRangeName(), sheet.FullName);
            if (!startingCell.HasValue)
                if (!rowRangeResult.Item1)
                    throw new NamedRangeNotFoundException(connection.GetRowRangeName());

            var colRangeResult = await rangeRepo.Read(connection.GetColumnRangeName(), sheet.FullName);
            if (!startingCell.HasValue)
                if (!colRangeResult.Item1)
                    throw new NamedRangeNotFoundException(connection.GetColumnRangeName());

            var descriptionRangeResult = await rangeRepo.Read(connection.GetDescriptionRangeName(), sheet.FullName);

            // An existing description range fixes where the block lives, so a caller's starting
            // cell applies only to the first write.
            if(descriptionRangeResult.Item1)
                startingCell = null;

            // For example, a minimum height of 4 with 2 active page members gives a height of 6.
            var descriptionHeight = descriptionMinHeight + connection.ActivePageMemberByDimID.Values.Count;

            // These defaults hold only until one of the two branches below sets them.
            ImmutableRectangle descriptionShape = ImmutableRectangle.OriginDot;
            var insertionVector = ImmutableVector.Zero;
            if (descriptionRangeResult.Item1)
            {
                descriptionShape = descriptionRangeResult.Item2;

                // The block is taller than needed, so it must shrink.
                if (descriptionRangeResult.Item2.Height > descriptionHeight)
                {
                    //delete rows, there's space below description block that we need to clear from previous block
                    //check to see if description had objects previously
                    if (descriptionShape.X == rowRangeResult.Item2.X && descriptionShape.Y + descriptionShape.Height == colRangeResult.Item2.Y)
                    {
                        // Only a block with the same X as the row range that ends exactly where
                        // the column range starts has its extra rows deleted. For example, an
                        // existing height of 8 against a new height of 6 deletes 2 rows from Y+6,
                        // giving a vector of (0,-2).
                        sheet.Delete(new ImmutableRectangle(descriptionShape.X, descriptionShape.Y + descriptionHeight, descriptionWidth,
                            descriptionRangeResult.Item2.Height - descriptionHeight), ModificationDirection.Vertical);
                        await sheetRepo.Update(sheet);
                        insertionVector = new ImmutableVector(0, descriptionHeight - descriptionRangeResult.Item2.Height);
                    }
                    else
                    {
                        // In any other layout, deleting rows would cut through other content, so
                        // the whole old block is cleared instead and the shift stays zero. The
                        // range still shrinks below.
                        await cellrepo.Clear(sheet, descriptionShape);
                    }
                }

                // The block is too short, so rows are inserted right under it. For example, an
                // existing height of 5 against a new height of 6 inserts 1 row at Y+5, giving a
                // vector of (0,1).
                if (descriptionRangeResult.Item2.Height < descriptionHeight)
                {
                    //create rows to insert description text
                    sheet.Insert(new ImmutableRectangle(descriptionShape.X, descriptionShape.Y + descriptionShape.Height, descriptionWidth,
                            descriptionHeight - descriptionRangeResult.Item2.Height), ModificationDirection.Vertical);
                    await sheetRepo.Update(sheet);
                    insertionVector = new ImmutableVector(0, descriptionHeight - descriptionShape.Height);
                }

                // The range is reset to one column at the new height, keeping its top-left corner.
                descriptionShape = new ImmutableRectangle(descriptionShape.X, descriptionShape.Y, descriptionWidth, descriptionHeight);
            }
            else
            {
                // A first write anchors the block at the starting cell, or else at the row range's
                // X and the column range's Y. The block is inserted there, which pushes the
                // existing content down by its full height.
                descriptionShape = new ImmutableRectangle(startingCell?.X ?? rowRangeResult.Item2.X, startingCell?.Y ?? colRangeResult.Item2.Y, descriptionWidth, descriptionHeight);
                sheet.Insert(descriptionShape, ModificationDirection.Vertical);
                await sheetRepo.Update(sheet);
                insertionVector = new ImmutableVector(0, descriptionHeight);
            }

            // The range is saved before any cells are set, so it has the new shape when the cells
            // are written.
            var descriptionRange = new NamedIndexedRange(connection.GetDescriptionRangeName(), sheet, descriptionShape);
            await rangeRepo.CreateUpdate(descriptionRange);

            // Positions are relative to the block's top-left corner and are converted to sheet
            // positions before each text cell is placed.
            void action(string value, ImmutableVector position)
            {
                descriptionRange.SetCell(new PositionedCell(new TextCell(sheet, value), descriptionRange.GetAbsolutePosition(position)));
            }

            // The timestamp is formatted with the current culture's date-time pattern, so the text
            // depends on the machine's locale.
            var formatString = CultureInfo.CurrentCulture.DateTimeFormat;
            var lastRefreshed = connection.LastRefreshed.ToString(formatString);

            // Rows 0 to 2 hold the refresh time, model and module; a view connection adds its
            // display name at row 3.
            action($"Last Refresh: {lastRefreshed}", new ImmutableVector(0, 0));
            action(connection.ModelName, new ImmutableVector(0, 1));
            action(connection.ModuleName, new ImmutableVector(0, 2));
            if (connection is ViewConnection conn)
                action(ViewConnection.GetViewDisplayName(conn.ViewName), new ImmutableVector(0, 3));

            var position = 0;
            foreach (KeyValuePair<long, IDimensionMetaData> pageMember in connection.ActivePageMemberByDimID)
            {
                // First throws if a page member's dimension ID has no matching entry in
                // PageDimensions.
                var pageDimension = connection.PageDimensions.First(x => x.Key.ID == pageMember.Key).Key.Name;
                // The label is preferred, then the name, then an empty string when the metadata is
                // null.
                string pageItem = pageMember.Value?.Label ?? pageMember.Value?.Name ?? string.Empty;
                // Page lines run in dictionary order, one per row, starting at the minimum height.
                action($"{pageDimension} - {pageItem}", new ImmutableVector(0, descriptionMinHeight + position++));
            }

            // The styling flag and the inverted formatting-preservation setting control how the
            // cell repository writes the cells.
            await cellrepo.Write(descriptionRange, settings.ApplyDorriliaStyling, !settings.PreserveExcelFormatting, true);

            return (descriptionRange, insertionVector);
        }

        /// <summary>
        /// Works like WriteConnectionDescription with a layout one header row shorter. For
        /// legacy-converted connections it uses the shift layout: the model and module keep
        /// separate rows, and the last two page members share one line.
        /// </summary>
        internal static async Task<(NamedIndexedRange, ImmutableVector)> WriteConnectionDescription_Shifted(DorriliaConnection connection, ISheet sheet,
                                                                                        ISheetRepository sheetRepo, INamedRangeRepository rangeRepo, ICellRepository cellrepo,
                                                                                        IWorkbookSettings settings, ImmutableVector? startingCell = null)
        {
            if (connection == null)
                throw new ArgumentNullException(nameof(connection));
            if (sheet == null)
                throw new ArgumentNullException(nameof(sheet));
            if (sheetRepo == null)
                throw new ArgumentNullException(nameof(sheetRepo));
            if (rangeRepo == null)
                throw new ArgumentNullException(nameof(rangeRepo));
            if (cellrepo == null)
                throw new ArgumentNullException(nameof(cellrepo));
            if (settings == null)
                throw new ArgumentNullException(nameof(settings));
            var descriptionWidth = 1;
            // For example, a minimum height of 4 gives 3 here, so page-member rows start at offset
            // 3.
            var descriptionMinHeight = connection.MinimumDescriptionHeight - 1;


            var rowRangeResult = await rangeRepo.Read(connection.GetRowRangeName(), sheet.FullName);
            if (!startingCell.HasValue)
                if (!rowRangeResult.Item1)
                    throw new NamedRangeNotFoundException(connection.GetRowRangeName());

            var colRangeResult = await rangeRepo.Read(connection.GetColumnRangeName(), sheet.FullName);
            if (!startingCell.HasValue)
                if (!colRangeResult.Item1)
                    throw new NamedRangeNotFoundException(connection.GetColumnRangeName());

            var descriptionRangeResult = await rangeRepo.Read(connection.GetDescriptionRangeName(), sheet.FullName);

            if (descriptionRangeResult.Item1)
                startingCell = null;

            // This flag selects the shift layout for the sizing, the header and the page-member
            // loop.
            bool useShiftPageMember = connection.ConvertedFromLegacy.Value.Value;
            var isLessThan2Pages = false;

            var descriptionHeight = descriptionMinHeight + connection.ActivePageMemberByDimID.Values.Count;

            // Both operands are plain bools, so the non-short-circuit & gives the same result as
            // &&.
            if (connection.ActivePageMemberByDimID.Values.Count <= 1 & useShiftPageMember)
            {
                // With the shift layout and at most one page member, one extra row is reserved.
                // For example, min 3 with 1 member gives 5 instead of 4.
                descriptionHeight = descriptionMinHeight + connection.ActivePageMemberByDimID.Values.Count + 1;
                isLessThan2Pages = true;
            }

            ImmutableRectangle descriptionShape = ImmutableRectangle.OriginDot;
            var insertionVector = ImmutableVector.Zero;
            if (descriptionRangeResult.Item1)
            {
                descriptionShape = descriptionRangeResult.Item2;

                // Same shrink, grow and first-write handling as in WriteConnectionDescription,
                // using this method's height.
                if (descriptionRangeResult.Item2.Height > descriptionHeight)
                {
                    //delete rows, there's space below description block that we need to clear from previous block
                    //check to see if description had objects previously
                    if (descriptionShape.X == rowRangeResult.Item2.X && descriptionShape.Y + descriptionShape.Height == colRangeResult.Item2.Y)
                    {
                        sheet.Delete(new ImmutableRectangle(descriptionShape.X, descriptionShape.Y + descriptionHeight, descriptionWidth,
                            descriptionRangeResult.Item2.Height - descriptionHeight), ModificationDirection.Vertical);
                        await sheetRepo.Update(sheet);
                        insertionVector = new ImmutableVector(0, descriptionHeight - descriptionRangeResult.Item2.Height);
                    }
                    else
                    {
                        await cellrepo.Clear(sheet, descriptionShape);
                    }
                }

                if (descriptionRangeResult.Item2.Height < descriptionHeight)
                {
                    //create rows to insert description text
                    sheet.Insert(new ImmutableRectangle(descriptionShape.X, descriptionShape.Y + descriptionShape.Height, descriptionWidth,
                            descriptionHeight - descriptionRangeResult.Item2.Height), ModificationDirection.Vertical);
                    await sheetRepo.Update(sheet);
                    insertionVector = new ImmutableVector(0, descriptionHeight - descriptionShape.Height);
                }

                descriptionShape = new ImmutableRectangle(descriptionShape.X, descriptionShape.Y, descriptionWidth, descriptionHeight);
            }
            else
            {
                // A first write anchors at the starting cell, or else at the row range's X and the
                // column range's Y, inserting rows for the whole block.
                descriptionShape = new ImmutableRectangle(startingCell?.X ?? rowRangeResult.Item2.X, startingCell?.Y ?? colRangeResult.Item2.Y, descriptionWidth, descriptionHeight);
                sheet.Insert(descriptionShape, ModificationDirection.Vertical);
                await sheetRepo.Update(sheet);
                insertionVector = new ImmutableVector(0, descriptionHeight);
            }

            var descriptionRange = new NamedIndexedRange(connection.GetDescriptionRangeName(), sheet, descriptionShape);
            await rangeRepo.CreateUpdate(descriptionRange);

            void action(string value, ImmutableVector position)
            {
                descriptionRange.SetCell(new PositionedCell(new TextCell(sheet, value), descriptionRange.GetAbsolutePosition(position)));
            }

            var formatString = CultureInfo.CurrentCulture.DateTimeFormat;
            var lastRefreshed = connection.LastRefreshed.ToString(formatString);

            // The refresh time always goes in row 0; the rest of the header depends on the layout.
            action($"Last Refresh: {lastRefreshed}", new ImmutableVector(0, 0));
            

            // The shift layout keeps the model and module on rows 1 and 2.
            if (useShiftPageMember)
            {
                action(connection.ModelName, new ImmutableVector(0, 1));
                action(connection.ModuleName, new ImmutableVector(0, 2));
            }
            else
            {
                // Without the shift layout, the model and module share row 1 as "Model/Module".
                action($"{connection.ModelName}/{connection.ModuleName}", new ImmutableVector(0, 1));
            }

            var position = 0;
            // This counts down to mark the second-to-last page member.
            var remaining = connection.ActivePageMemberByDimID.Count;
            string shiftPageMemberAndPageDimension = string.Empty;

            foreach (KeyValuePair<long, IDimensionMetaData> pageMember in connection.ActivePageMemberByDimID)
            {
                // The decrement comes first, so remaining is 1 on the second-to-last item and 0 on
                // the last.
                remaining--;
                var pageDimension = connection.PageDimensions.First(x => x.Key.ID == pageMember.Key).Key.Name;
                string pageItem = pageMember.Value?.Label ?? pageMember.Value?.Name ?? string.Empty;

                //second-to-last page item is combined with the last one for shift page member
                if (remaining == 1 & useShiftPageMember)
                {
                    // The second-to-last member is held back as a prefix ending in " /". The last
                    // member's line then carries both members, so two members fill one row.
                    shiftPageMemberAndPageDimension = $"{pageDimension} - {pageItem} /";
                    continue;
                }

                // position advances only for written lines, so the skipped member does not leave a
                // gap between page lines.
                var writePosition = descriptionMinHeight + position++;
                //add for when there's less than 2 pages or shift page member is true
                if (isLessThan2Pages | useShiftPageMember)
                {
                    // isLessThan2Pages is set only when useShiftPageMember is true, so this adds
                    // one exactly in the shift layout. Trace with min 3 and 3 members: the first
                    // goes to row 4, the second is held, and the third goes to row 5 as "B - b /C
                    // - c".
                    writePosition++;
                }

                // The prefix is empty until the second-to-last member sets it, so earlier lines
                // carry only their own text.
                action($"{shiftPageMemberAndPageDimension}{pageDimension} - {pageItem}", new ImmutableVector(0, writePosition));
            }

            await cellrepo.Write(descriptionRange, settings.ApplyDorriliaStyling, !settings.PreserveExcelFormatting, true);

            return (descriptionRange, insertionVector);
        }

        /// <summary>
        /// Takes out the description block and its named range. The returned vector holds the
        /// number of rows deleted as a positive Y, or zero when the block was only cleared or no
        /// range existed.
        /// </summary>
        internal static async Task<ImmutableVector> RemoveConnectionDescription(DorriliaConnection connection, ISheet sheet,
                                                                    ISheetRepository sheetRepo, INamedRangeRepository rangeRepo, ICellRepository cellrepo, ImmutableVector? startingCell = null)
        {
            if (connection == null)
                throw new ArgumentNullException(nameof(connection));
            if (sheet == null)
                throw new ArgumentNullException(nameof(sheet));
            if (sheetRepo == null)
                throw new ArgumentNullException(nameof(sheetRepo));
            if (rangeRepo == null)
                throw new ArgumentNullException(nameof(rangeRepo));
            if (cellrepo == null)
                throw new ArgumentNullException(nameof(cellrepo));

            var deletionVector = ImmutableVector.Zero;

            // Without a description range there is nothing to remove, and the row and column
            // ranges are never read.
            var descriptionRangeResult = await rangeRepo.Read(connection.GetDescriptionRangeName(), sheet.FullName);
            if (!descriptionRangeResult.Item1)
                return deletionVector;

            // Once a description exists, both the row and column ranges must exist, because the
            // delete test needs them.
            var rowRangeResult = await rangeRepo.Read(connection.GetRowRangeName(), sheet.FullName);
            if (!rowRangeResult.Item1)
                throw new NamedRangeNotFoundException(connection.GetRowRangeName());

            var colRangeResult = await rangeRepo.Read(connection.GetColumnRangeName(), sheet.FullName);
            if (!colRangeResult.Item1)
                throw new NamedRangeNotFoundException(connection.GetColumnRangeName());

            var descriptionShape = descriptionRangeResult.Item2;
            // This is the same adjacency test the write methods use: the block shares the row
            // range's X and ends where the column range begins.
            if (descriptionShape.X == rowRangeResult.Item2.X && descriptionShape.Y + descriptionShape.Height == colRangeResult.Item2.Y)
            {
                // Whole rows go, so the content below moves up by the block's height.
                sheet.Delete(descriptionShape, ModificationDirection.Vertical);
                await sheetRepo.Update(sheet);
                // The delete is reported as a positive height, unlike the negative vector the
                // write methods return when shrinking.
                deletionVector = new ImmutableVector(0, descriptionShape.Height);
                await rangeRepo.Delete(connection.GetDescriptionRangeName(), sheet.FullName);
            }
            else
            {
                //Cannot resize a spreadsheet if we are technically in another spreadsheet section. So just clear stuff out
                await cellrepo.Clear(sheet, descriptionShape);
                // The range is dropped in both branches, so the next write treats the connection
                // as having no description and anchors a new block.
                await rangeRepo.Delete(connection.GetDescriptionRangeName(), sheet.FullName);
            }

            return deletionVector;
        }
    }
}
