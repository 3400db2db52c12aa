/*
 * Reads and writes cell formulas in the active workbook through Excel interop, one cell at a time.
 * Each operation first awaits GetSheets to turn a sheet ID into a sheet name, then looks that
 * sheet up by name. Zero-based positions from the caller become Excel's one-based row and column
 * indices. The rectangle-list overload repeats the single-rectangle write, and format requests
 * change nothing.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Dorrilia.CoreLib.Maths2d;
using Dorrilia.Spreadsheet.Cell;
using Dorrilia.Spreadsheet.Excel.Connection;
using Dorrilia.Spreadsheet.Excel.ExcelDna;
using Microsoft.Office.Interop.Excel;

namespace Dorrilia.Spreadsheet.Excel.ExcelDna_NonEnglish
{
    public class NonEnglishExcelConnection : Dorrilia.Spreadsheet.Excel.ExcelDna.ExcelConnection
    {
	    private static readonly Lazy<NonEnglishExcelConnection> _instance = new Lazy<NonEnglishExcelConnection>(() => new NonEnglishExcelConnection());

	    /// <summary>
	    /// Returns one shared connection, built on the first read, so its event handlers are attached only once.
	    /// </summary>
	    public static IExcelConnection Instance => _instance.Value;

	    /// <summary>
	    /// Private, so the only instance is the one the lazy Instance property creates.
	    /// </summary>
	    private NonEnglishExcelConnection() { vstoSizeShift = new ImmutableVector(-1, -1); }

        public override async Task<string[,]> GetCellFormulas(long sheetID, ImmutableRectangle rectangle)
        {
            var sheetName = (await GetSheets()).FirstOrDefault(x => x.sheetId == sheetID)
                    .sheetName;
            // A sheet ID with no matching name gives null instead of a grid.
            if (sheetName == null)
                return null;

            var sheet = Application.ActiveWorkbook.Sheets[sheetName] as Worksheet;

            var result = new string[rectangle.Height,rectangle.Width];

            for (var r = 0; r < rectangle.Height; r++)
            for (var c = 0; c < rectangle.Width; c++)
                result[r, c] = sheet.Cells[rectangle.Offset.Y + r + 1, rectangle.Offset.X + c + 1].Formula;

            return result;
        }

        public override async Task<bool> SetCellFormulas(long sheetID, PositionedCell[] cells)
        {
            var sheetName = (await GetSheets()).FirstOrDefault(x => x.sheetId == sheetID)
                .sheetName;
            // An unmatched sheet ID writes nothing and reports failure.
            if (sheetName == null)
                return false;

            var sheet = Application.ActiveWorkbook.Sheets[sheetName] as Worksheet;

            foreach (var c in cells){
                // Position is zero-based, so (0, 0) writes Excel's A1.
                var cell = sheet.Cells[c.Position.Y + 1, c.Position.X + 1] as Microsoft.Office.Interop.Excel.Range;
                cell.Formula = c.Value;
            }
            return true;
        }

		public override async Task<bool> SetCellFormulas(long sheetID, ImmutableRectangle shape, string formula)
        {
            var sheetName = (await GetSheets()).FirstOrDefault(x => x.sheetId == sheetID)
                .sheetName;
            if (sheetName == null)
                return false;

            var sheet = Application.ActiveWorkbook.Sheets[sheetName] as Worksheet;

            // Every cell of the rectangle, Height rows by Width columns, receives the same formula
            // text.
            for (var r = shape.Y; r < shape.Y + shape.Height; r++)
            for(var c = shape.X; c < shape.X + shape.Width; c++){
	            var cell = sheet.Cells[r + 1, c + 1] as Microsoft.Office.Interop.Excel.Range;
	            cell.Formula = formula;
            }

            return true;
        }

        public override async Task<bool> SetCellFormulas(long sheetID, (ImmutableRectangle rectangle, string Formula)[] formulas)
        {
            var allSucceeded = true;
            foreach (var f in formulas)
                allSucceeded &= await SetCellFormulas(sheetID, f.rectangle, f.Formula);
            return allSucceeded;
        }

        public override Task<bool> SetCellFormats(long sheetID, ImmutableRectangle rectangle, string format)
        {
            // Ignores its arguments and reports success without touching the sheet.
            return Task.FromResult(true);
        }
    }
}
