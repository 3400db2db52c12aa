/*
 * Static helpers the import code uses to find, create, clone and fill Excel worksheets. Sheets are
 * found either by matching custom properties read through SheetProperties, or by parsing a
 * "connections" JSON property and comparing the first stored connection's Id. The fill methods
 * describe a rectangle by a 1-based column and row plus a width and height, and build it through
 * GetRange. They then write plain values or JSON-serialized CellProperty objects, and can register
 * a name for the rectangle through AddNamedRange. Failures in lookups and sheet creation are
 * logged through the shared logger and reported to the caller as null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices;
using Dorrilia.Addins.Excel.Connection.States;
using Dorrilia.Addins.Excel.Import.Utils.Api;
using Dorrilia.Addins.Excel.Import.Utils.Grid.Format;
using Dorrilia.Addins.Excel.Import.Utils.Grid.Ranges;
using Dorrilia.Addins.Excel.Import.Utils.Grid.Sheet.Properties;
using Dorrilia.Addins.Excel.Utils;
using Quatavio.Service.Client.BModel;
using ExcelDna.Integration;
using log4net;
using Microsoft.Office.Interop.Excel;
using Newtonsoft.Json;
using Application = Microsoft.Office.Interop.Excel.Application;
using Name = Microsoft.Office.Interop.Excel.Name;
using Range = Microsoft.Office.Interop.Excel.Range;

namespace Dorrilia.Addins.Excel.Import.Utils.Grid.Sheet
{
    public static class SheetManager
    {
        public static bool ActivateSheetListenerOn = true;

        /// <summary>
        /// Tab color values, held as the long integers that Excel's color properties accept.
        /// </summary>
        public static List<long> TabColors = new List<long>
        {
            14540253,
            6579300,
            12039348,
            11977168,
            12967152,
            16306613,
            14672095,
            16705955,
            12373482,
            13427899
        };

        public static int TabColorIndex = 0;
        public static string ColorConnectionId;

        /// <summary>
        /// Returns the active cell as three strings: its A1 address, which is absolute by Excel's
        /// default, then its column and row numbers. For cell C5 that is "$C$5", "3", "5".
        /// </summary>
        public static List<string> StartingCell()
        {
            var activeCell = ((Application)ExcelDnaUtil.Application).ActiveCell;

            return new List<string>
            {
                activeCell.Address[Type.Missing, Type.Missing, XlReferenceStyle.xlA1, Type.Missing, Type.Missing],
                activeCell.Column.ToString(),
                activeCell.Row.ToString()
            };
        }

        /// <summary>
        /// Walks the worksheets in order and returns the first one with the requested visibility on
        /// which every given property exists with an equal value. An empty dictionary matches the
        /// first sheet with that visibility. Null is returned when no sheet matches.
        /// </summary>
        public static Worksheet FindSheetByCustomProperties(Workbook workbook, IDictionary<string, string> properties,
            XlSheetVisibility visible = XlSheetVisibility.xlSheetVisible)
        {
            var sheets = workbook.Worksheets;

            Worksheet sheetWith = null;

            for (var sheetIndex = 1; sheetIndex <= sheets.Count; sheetIndex++)
            {
                Worksheet sheet = sheets[sheetIndex];

                var found = true;

                if (sheet.Visible == visible)
                {
                    foreach (var property in properties)
                    {
                        var customProperty = SheetProperties.GetCustomProperty(sheet, property.Key);

                        // Once any property is missing or different, the &= keeps found false, but
                        // the remaining properties are still read.
                        found &= customProperty != null && customProperty.Equals(property.Value);
                    }

                    if (found)
                    {
                        sheetWith = sheet;
                        break;
                    }
                }
            }

            return sheetWith;
        }

        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Returns the first visible sheet in the active workbook whose "connections" property,
        /// parsed as a list of ConnectionModel, starts with a connection whose Id equals the given
        /// connection's Id.
        /// </summary>
        public static Worksheet FindSheetByConnection(Application xlApp, ConnectionModel connection)
        {
            Worksheet sheetWith = null;

            Sheets sheets = null;

            try
            {
                sheets = xlApp.ActiveWorkbook.Worksheets;
                for (var sheetIndex = 1; sheetIndex <= sheets.Count; sheetIndex++)
                {
                    Worksheet sheet = sheets[sheetIndex];
                    var customProperties = sheet.CustomProperties;
                    var propertyValue = SheetProperties.GetCustomProperty(sheet, "connections");
                    // Hidden sheets and sheets without a non-empty "connections" value are
                    // skipped.
                    if (!sheet.Visible.Equals(XlSheetVisibility.xlSheetVisible) ||
                        string.IsNullOrEmpty(propertyValue)) continue;

                    var connections = StateSerializer<List<ConnectionModel>>.Deserialize(propertyValue);

                    if (!(connections.Count > 0) || !connections[0].Id.Equals(connection.Id)) continue;

                    sheetWith = sheet;

                    break;
                }
            }
            catch (JsonException e)
            {
                // A JsonException ends the whole scan here, so the method returns null even if a
                // later sheet would have matched.
                Logger.Error("Connections cache was wrong, all stored connections are corrupted.", e);
            }

            return sheetWith;
        }

        /// <summary>
        /// Adds a sheet directly after the active sheet and makes it visible. Any exception is
        /// logged and turned into null, so callers must check the result.
        /// </summary>
        public static Worksheet CreateSheet(Workbook workbook)
        {
            try
            {
                Worksheet sheet = workbook.Worksheets.Add(After: workbook.ActiveSheet);

                sheet.Visible = XlSheetVisibility.xlSheetVisible;

                return sheet;
            }
            catch (Exception e)
            {
                Logger.Error("Creation of worksheet has failed", e);
                return null;
            }
        }

        /// <summary>
        /// Copies the sheet to the position right after itself and reaches the copy through Next.
        /// The copy is made very hidden, so it cannot be unhidden from the Excel user interface,
        /// and its name gets the prefix "(HIDDEN) ".
        /// </summary>
        public static Worksheet CloneSheet(Worksheet sheet)
        {
            sheet.Copy(Type.Missing, sheet);

            dynamic clone = sheet.Next;

            clone.Visible = XlSheetVisibility.xlSheetVeryHidden;
            clone.Name = $"(HIDDEN) {sheet.Name}";

            return clone;
        }

        /// <summary>
        /// Asks SheetNameHelper for a sheet name built from the connection's name, given the
        /// worksheets currently open in the application.
        /// </summary>
        public static string GetSingleSheetName(ConnectionModel conn)
        {
            var workbook = (Application)ExcelDnaUtil.Application;

            var sheets = workbook.Worksheets;

            return SheetNameHelper.GetSingleConnectionSheetName(conn.Name, sheets);
        }

        /// <summary>
        ///     Returns a Range object that can be used to manipulate or refer to the Range.
        /// </summary>
        /// <param name="sheet">The sheet that the range is in</param>
        /// <param name="col">left left position of the range</param>
        /// <param name="row">upper position of the range</param>
        /// <param name="colWidth">number of columns the range covers</param>
        /// <param name="rowHeight">number of rows the range covers</param>
        /// <returns></returns>
        public static Range GetRange(Worksheet sheet, int col, int row, int colWidth, int rowHeight)
        {
            // Cells takes the row first and is 1-based. For example, col 2, row 3, width 4 and
            // height 2 give B3 and E4 as the corners, so the range is B3:E4.
            var topLeft = (Range)sheet.Cells[row, col];
            var bottomRight = (Range)sheet.Cells[row + rowHeight - 1, col + colWidth - 1];

            return sheet.Range[topLeft, bottomRight];
        }

        /// <summary>
        /// Uses a substring test rather than exact equality: the first sheet name whose text
        /// contains rangeName wins. A COMException while reading a name is logged and ends the
        /// search with null.
        /// </summary>
        public static Range FindRangeByName(Worksheet sheet, string rangeName)
        {
            foreach (Name namedRange in sheet.Names)
            {
                try
                {
                    if (namedRange.Name.Contains(rangeName)) return namedRange.RefersToRange;
                }
                catch (COMException comException)
                {
                    Logger.Error("An error", comException);
                    return null;
                }
            }

            return null;
        }

        /// <summary>
        /// Applies the number format when one is given, then names the range. It then removes an
        /// existing sheet name containing rangeName and adds rangeName again to the sheet's Names,
        /// pointing at this range.
        /// </summary>
        public static void AddNamedRange(Worksheet sheet, Range range, string rangeName, string numberFormat = null)
        {
            if (range == null) return;

            if (!string.IsNullOrEmpty(numberFormat)) range.NumberFormat = numberFormat;

            range.Name = rangeName;

            Name oldRangeName = null;

            // When several names contain rangeName, only the last one found is deleted.
            foreach (Name namedRange in sheet.Names)
                if (namedRange.Name.Contains(rangeName))
                    oldRangeName = namedRange;

            if (oldRangeName != null) oldRangeName.Delete();

            sheet.Names.Add(rangeName, range, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                Type.Missing, Type.Missing, Type.Missing, Type.Missing);
        }

        /// <summary>
        /// Writes values into the rectangle and autofits their columns, applies format, and
        /// registers rangeName if one is given. The header style is applied on every call,
        /// including LineItemStyle.None.
        /// </summary>
        public static void FillRange(Worksheet sheet, int col, int row, int colWidth, int rowHeight,
            object[,] values = null, LineItemStyle style = LineItemStyle.None, object format = null,
            string rangeName = null)
        {
            var range = GetRange(sheet, col, row, colWidth, rowHeight);

            if (values != null) range.Value2 = values;

            if (values != null) range.EntireColumn.AutoFit();

            if (format != null) range.NumberFormat = format;

            // When a name is registered, AddNamedRange overwrites the number format set just above
            // with the formula format.
            if (!string.IsNullOrEmpty(rangeName)) AddNamedRange(sheet, range, rangeName, FormattingHelper.GetFormulaFormat());

            RangeManager.ApplyColumnHeaderStyle(range, style);
        }

        /// <summary>
        /// Writes CellProperty data into the rectangle. With serialize false, each cell receives
        /// the property's Value in a single write. Otherwise each cell receives its CellProperty as
        /// JSON, written in blocks of rows.
        /// </summary>
        public static void FillRangeWithCellsProperty(Worksheet sheet, int col, int row, int colWidth, int rowHeight,
            CellProperty[,] cellProperties, bool serialize = true, string rangeName = null)
        {
            var range = GetRange(sheet, col, row, colWidth, rowHeight);

            // Value2 of a single cell is not a 2-D array, so 1×1 ranges are read through
            // RangeHelper.CleanRangeValues instead. A null result falls back to MonoCellNZBArray.
            object[,] rangeValues = rowHeight == 1 && colWidth == 1
                ? RangeHelper.CleanRangeValues(range)
                : range.Value2;

            if (rangeValues == null) rangeValues = RangeHelper.MonoCellNZBArray();

            int rows = rangeValues.GetLength(0), columns = rangeValues.GetLength(1);

            if (!serialize)
            {
                // Value2 arrays are indexed from 1, so copying starts at position 1, 1, and the
                // sizes act as the inclusive end indexes.
                FillValuesWithCellsProperty(rangeValues, 1, 1, columns, rows, cellProperties);

                if (!string.IsNullOrEmpty(rangeName))
                    AddNamedRange(sheet, range, rangeName, FormattingHelper.GetFormulaFormat());
                range.Value2 = rangeValues;
                return;
            }

            // The number of rows per block keeps each block near 50000 cells. For example, 12
            // columns give 50000 / 12 = 4166 rows per block.
            var _yDimForExcel = 50000 / columns; // 50k = excel area limit 

            // The block count rounds up. For example, 10000 rows at 4166 rows per block give 10000
            // / 4166 = 2 with a remainder of 1668, so a third block is added.
            var _iterations = rows < _yDimForExcel ? 1 : rows / _yDimForExcel;

            if (rows > _yDimForExcel)
            {
                var requireExtraIteration = rows % _yDimForExcel != 0;

                _iterations += requireExtraIteration ? 1 : 0;
            }

            if (!string.IsNullOrEmpty(rangeName)) AddNamedRange(sheet, range, rangeName, FormattingHelper.GetFormulaFormat());

            for (var i = 0; i < _iterations; i++)
            {
                var blockOffset = i * _yDimForExcel;

                // The last block is cut to the rows that remain. In the example above, block 3
                // starts at offset 8332 and is 1668 rows high.
                var blockHeight = blockOffset + _yDimForExcel > rows ? rows - blockOffset : _yDimForExcel;

                var currentRange = GetRange(sheet, col, row + blockOffset, colWidth, blockHeight);

                object[,] value = blockHeight == 1 && colWidth == 1
                    ? RangeHelper.CleanRangeValues(currentRange)
                    : currentRange.Value2;

                if (value == null) value = RangeHelper.MonoCellNZBArray();

                for (var x = 1; x <= blockHeight; x++)
                    for (var y = 1; y <= columns; y++)
                    {
                        // cellProperties is 0-based while the Value2 array is 1-based, hence the
                        // -1 on both indexes. Rows are shifted by the block's offset.
                        var cellProperty = cellProperties[x + blockOffset - 1, y - 1];
                        value[x, y] = JsonConvert.SerializeObject(cellProperty);
                    }

                currentRange.Value2 = value;
            }
        }

        /// <summary>
        /// Copies cellProperties into rangeValues starting at array position [row, col]; rowHeight
        /// and colWidth are used as inclusive end indexes, not as counts. Each cell gets either the
        /// JSON of its property or the property's Value.
        /// </summary>
        public static void FillValuesWithCellsProperty(object[,] rangeValues, int col, int row, int colWidth,
            int rowHeight, CellProperty[,] cellProperties, bool serialize = false)
        {
            // Only a call that covers a single cell replaces a null array with MonoCellNZBArray.
            if (rangeValues == null && colWidth == 1 && rowHeight == 1)
                rangeValues = RangeHelper.MonoCellNZBArray();

            for (var x = row; x <= rowHeight; x++)
            for (var y = col; y <= colWidth; y++)
            {
                var cellProperty = cellProperties[x - row, y - col];
                rangeValues[x, y] = serialize ? JsonConvert.SerializeObject(cellProperty) : cellProperty.Value;
            }
        }

        /// <summary>
        /// Returns true only when the sheet has exactly one custom property and that property is
        /// named "selectionGuid". The loop body returns on the first property it sees.
        /// </summary>
        public static bool IsActiveSheetFreeOfConnection(Worksheet sheet)
        {
            var cp = sheet.CustomProperties;

            if (cp.Count != 1) return false;

            foreach (var property in cp)
            {
                var customProperty = (CustomProperty)property;
                return customProperty.Name.Equals("selectionGuid");
            }

            return false;
        }

        /// <summary>
        ///     Sets the indent level for the provided member
        /// </summary>
        /// <param name="sheet">Sheet containing the cell</param>
        /// <param name="col">Column coordinate of the cell</param>
        /// <param name="row">Row coordinate of the cell</param>
        /// <param name="member">The member object</param>
        public static void IdentLevel(Worksheet sheet, int col, int row, DimensionMember member)
        {
            var range = GetRange(sheet, col, row, 1, 1);
            range.IndentLevel = member.LevelIndex;
        }

        /// <summary>
        /// Stamps LastImportUtc with the current UTC time in invariant-culture format, and returns
        /// true when no earlier stamp existed.
        /// </summary>
        public static bool UpdateDates(Worksheet sheet)
        {
            //Update last Import date
            var lastImport = SheetProperties.GetCustomProperty(sheet, "LastImportUtc");
            SheetProperties.SetCustomProperty(sheet, "LastImportUtc",
                DateTime.UtcNow.ToString(CultureInfo.InvariantCulture));


            // The old value is read before it is overwritten. A stored single space, which
            // SetCustomProperty writes in place of an empty value, also counts as no earlier
            // stamp.
            return string.IsNullOrWhiteSpace(lastImport);
        }

        /// <summary>
        /// Makes every worksheet in the application's active workbook visible, including the very
        /// hidden copies made by CloneSheet.
        /// </summary>
        public static void ShowHiddenSheets()
        {
            var app = (Application)ExcelDnaUtil.Application;

            foreach (Worksheet sheet in app.Worksheets)
                sheet.Visible = XlSheetVisibility.xlSheetVisible;
        }
    }
}
