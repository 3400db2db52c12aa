// Stand-in for ExcelDna.Integration: ExcelDnaUtil, ExcelAsyncUtil, XlCall (the C API calls the add-in makes,
// answered from the in-memory Excel of stubs/Office), ExcelReference, ExcelError/ExcelEmpty and attributes.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Office.Interop.Excel;

namespace ExcelDna.Integration
{
    public interface IExcelAddIn
    {
        void AutoOpen();
        void AutoClose();
    }

    public static class ExcelDnaUtil
    {
        /// <summary>The Excel application object; set by the host program (an ApplicationClass).</summary>
        public static object Application { get; set; }

        /// <summary>Path of the add-in; its .dna file (same name) holds the ribbon's CustomUI.</summary>
        public static string XllPath { get; set; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Dorrilia-AddIn.xll");

        public static IntPtr WindowHandle => new IntPtr(XlCall.App.Hwnd);

        public static double ExcelVersion => double.Parse(XlCall.App.Version, CultureInfo.InvariantCulture);
    }

    public static class ExcelAsyncUtil
    {
        private static readonly ConcurrentQueue<(SendOrPostCallback Callback, object State)> Queue = new ConcurrentQueue<(SendOrPostCallback, object)>();
        private static readonly object MacroLock = new object();

        /// <summary>True when the host runs queued macros itself (RunQueuedMacros, like Excel's idle loop); else they run at once.</summary>
        public static bool HostRunsMacros { get; set; }

        /// <summary>
        /// With HostRunsMacros false the callback runs at once on the calling thread, unlike
        /// ExcelDna, which always defers queued macros until Excel can run them.
        /// </summary>
        public static void QueueAsMacro(SendOrPostCallback callback, object state)
        {
            Queue.Enqueue((callback, state));
            if (!HostRunsMacros) RunQueuedMacros();
        }

        /// <summary>Runs the queued macros one at a time (Excel's single macro context); returns how many ran.</summary>
        public static int RunQueuedMacros()
        {
            var count = 0;
            lock (MacroLock)
                while (Queue.TryDequeue(out var macro))
                {
                    SyncMacro(macro.Callback, macro.State);
                    count++;
                }
            return count;
        }

        // The add-in recognises Excel's macro context by this method name on the stack.
        private static void SyncMacro(SendOrPostCallback callback, object state) => callback(state);
    }

    public enum ExcelError
    {
        ExcelErrorNull = 0,
        ExcelErrorDiv0 = 7,
        ExcelErrorValue = 15,
        ExcelErrorRef = 23,
        ExcelErrorName = 29,
        ExcelErrorNum = 36,
        ExcelErrorNA = 42,
        ExcelErrorGettingData = 43
    }

    public sealed class ExcelEmpty
    {
        public static readonly ExcelEmpty Value = new ExcelEmpty();
        private ExcelEmpty() { }
    }

    public sealed class ExcelMissing
    {
        public static readonly ExcelMissing Value = new ExcelMissing();
        private ExcelMissing() { }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ExcelFunctionAttribute : Attribute
    {
        public bool IsMacroType { get; set; }
    }

    [AttributeUsage(AttributeTargets.Parameter)]
    public class ExcelArgumentAttribute : Attribute
    {
        public bool AllowReference { get; set; }
    }

    public class XlCallException : Exception
    {
        public XlCall.XlReturn xlReturn;
        public XlCallException(XlCall.XlReturn xlReturn) : base("XlCall failed: " + xlReturn) { this.xlReturn = xlReturn; }
    }

    /// <summary>A rectangle (0-based, inclusive; more areas via AddReference) on the sheet with the given id.</summary>
    public class ExcelReference
    {
        private readonly List<(int RowFirst, int RowLast, int ColumnFirst, int ColumnLast)> _areas = new List<(int, int, int, int)>();

        public ExcelReference(int rowFirst, int rowLast, int columnFirst, int columnLast, IntPtr sheetId)
        {
            _areas.Add((rowFirst, rowLast, columnFirst, columnLast));
            SheetId = sheetId;
        }

        public int RowFirst => _areas[0].RowFirst;
        public int RowLast => _areas[0].RowLast;
        public int ColumnFirst => _areas[0].ColumnFirst;
        public int ColumnLast => _areas[0].ColumnLast;
        public IntPtr SheetId { get; }

        internal IEnumerable<(int RowFirst, int RowLast, int ColumnFirst, int ColumnLast)> AreaList => _areas;

        public void AddReference(int rowFirst, int rowLast, int columnFirst, int columnLast) => _areas.Add((rowFirst, rowLast, columnFirst, columnLast));

        /// <summary>One cell gives its value (ExcelEmpty when empty, numbers as double); more give a 0-based object[,].</summary>
        public object GetValue()
        {
            var range = XlCall.ToRange(this);
            var value = (object)range.Value2;
            if (!(value is Array array)) return ToExcel(value);
            var values = new object[RowLast - RowFirst + 1, ColumnLast - ColumnFirst + 1];
            for (var r = 0; r < values.GetLength(0); r++)
                for (var c = 0; c < values.GetLength(1); c++)
                    values[r, c] = ToExcel(array.GetValue(r + 1, c + 1));
            return values;
        }

        /// <summary>Writes a value into every cell (or a 2-D array from the top-left) of each area; raises SheetChange.</summary>
        public bool SetValue(object value)
        {
            // Nothing here checks for a macro context, unlike ExcelDna, where SetValue outside one
            // fails with an XlCallException.
            var written = value;
            if (value is object[,] values)
            {
                var copy = new object[values.GetLength(0), values.GetLength(1)];
                for (var r = 0; r < copy.GetLength(0); r++)
                    for (var c = 0; c < copy.GetLength(1); c++)
                        copy[r, c] = FromExcel(values[r, c]);
                written = copy;
            }
            else written = FromExcel(value);
            foreach (var area in XlCall.Areas(this)) area.Value2 = written;
            return true;
        }

        private static object ToExcel(object value) => value ?? ExcelEmpty.Value;
        private static object FromExcel(object value) => value is ExcelEmpty || value is ExcelMissing ? null : value;
    }

    /// <summary>
    /// XlCall.Excel(function, args): the C API functions and commands the add-in calls, on the in-memory Excel.
    /// Formatting commands (font, border, alignment, widths, heights) are accepted and not kept.
    /// </summary>
    public static class XlCall
    {
        public enum XlReturn
        {
            XlReturnSuccess = 0,
            XlReturnAbort = 1,
            XlReturnInvXlfn = 2,
            XlReturnInvCount = 4,
            XlReturnInvXloper = 8,
            XlReturnStackOvfl = 16,
            XlReturnFailed = 32,
            XlReturnUncalced = 64
        }

        public const int xlIntl = 0x2000;
        private const int xlCommand = 0x8000;
        public const int xlSheetId = 0x4000 + 1;
        public const int xlSheetNm = 0x4000 + 2;
        /// <summary>
        /// These function numbers are the stub's own and differ from the C API's (GET.CELL is 185
        /// there), so only calls made through these constants are recognised; any other number
        /// throws XlReturnInvXlfn.
        /// </summary>
        public const int xlfGetCell = 1;
        public const int xlfGetDocument = 2;
        public const int xlfGetWorkbook = 3;
        public const int xlfGetFormula = 4;
        public const int xlfEvaluate = 5;
        public const int xlfSelection = 6;
        public const int xlfActiveCell = 7;
        public const int xlcSelect = xlCommand + 1;
        public const int xlcFormula = xlCommand + 2;
        public const int xlcFormulaFill = xlCommand + 3;
        public const int xlcFormulaReplace = xlCommand + 4;
        public const int xlcFormulaGoto = xlCommand + 5;
        public const int xlcFormatNumber = xlCommand + 6;
        public const int xlcFontProperties = xlCommand + 7;
        public const int xlcBorder = xlCommand + 8;
        public const int xlcAlignment = xlCommand + 9;
        public const int xlcColumnWidth = xlCommand + 10;
        public const int xlcRowHeight = xlCommand + 11;
        public const int xlcClear = xlCommand + 12;
        public const int xlcInsert = xlCommand + 13;
        public const int xlcEditDelete = xlCommand + 14;
        public const int xlcDefineName = xlCommand + 15;
        public const int xlcDeleteName = xlCommand + 16;
        public const int xlcWorkbookDelete = xlCommand + 17;
        public const int xlcWorkbookMove = xlCommand + 18;
        public const int xlcWorkbookSelect = xlCommand + 19;
        public const int xlcActivate = xlCommand + 20;
        public const int xlcEcho = xlCommand + 21;
        public const int xlcOptionsCalculation = xlCommand + 22;

        private static int _calculation = 1;
        private static WorksheetClass _selectedSheet;

        internal static ApplicationClass App => ExcelDnaUtil.Application as ApplicationClass
            ?? throw new InvalidOperationException("ExcelDnaUtil.Application is not set to an Excel ApplicationClass.");

        private static WorkbookClass ActiveBook => (WorkbookClass)App.ActiveWorkbook ?? throw new XlCallException(XlReturn.XlReturnFailed);
        private static WorksheetClass ActiveSheet => ActiveBook.ActiveWorksheet;

        /// <summary>
        /// No macro-context check is made for commands, unlike Excel, which rejects xlc commands
        /// from a non-macro context.
        /// </summary>
        public static object Excel(int xlFunction, params object[] parameters)
        {
            var args = parameters ?? new object[0];
            object Arg(int i) => i < args.Length ? args[i] : null;
            switch (xlFunction & ~xlIntl)
            {
                case xlSheetId:
                    var sheet = Arg(0) == null ? ActiveSheet : FindSheet((string)Arg(0));
                    return new ExcelReference(0, 0, 0, 0, new IntPtr(sheet.SheetId));
                case xlSheetNm:
                    return FullName(Sheet((ExcelReference)Arg(0)));
                case xlfGetCell:
                    return GetCell(Convert.ToInt32(Arg(0)), (ExcelReference)Arg(1));
                case xlfGetFormula:
                    return GetCell(6, (ExcelReference)Arg(0));
                case xlfGetDocument:
                    return GetDocument(Convert.ToInt32(Arg(0)), Arg(1) as string);
                case xlfGetWorkbook:
                    var book = Arg(1) is string bookName ? App.OpenWorkbooks.FirstOrDefault(w => string.Equals(w.Name, bookName, StringComparison.OrdinalIgnoreCase)) : ActiveBook;
                    if (book == null) return ExcelError.ExcelErrorValue;
                    var names = new object[1, book.SheetList.Count];
                    for (var i = 0; i < book.SheetList.Count; i++) names[0, i] = FullName(book.SheetList[i]);
                    return names;
                case xlfEvaluate:
                    return Evaluate((string)Arg(0));
                case xlfSelection:
                    return ToReference(SelectedSheet.Selection);
                case xlfActiveCell:
                    return ToReference((RangeClass)SelectedSheet.ActiveCell);
                case xlcSelect:
                case xlcFormulaGoto:
                    var selection = ToRange((ExcelReference)Arg(0));
                    selection.Sheet.Selection = selection;
                    _selectedSheet = selection.Sheet;
                    return true;
                case xlcFormula:
                    var target = ToRange((ExcelReference)Arg(1) ?? ToReference(SelectedSheet.ActiveCell as RangeClass));
                    ((Range)target[1, 1]).Formula = Arg(0);
                    return true;
                case xlcFormulaFill:
                    ToRange((ExcelReference)Arg(1) ?? ToReference(SelectedSheet.Selection)).Formula = Arg(0);
                    return true;
                case xlcFormulaReplace:
                    return ReplaceInFormulas(ActiveSheet, (string)Arg(0), (string)Arg(1));
                case xlcFormatNumber:
                    SelectedSheet.Selection.NumberFormat = Arg(0);
                    return true;
                case xlcClear:
                    var cleared = SelectedSheet.Selection;
                    cleared.Formula = null;
                    cleared.NumberFormat = null;
                    return true;
                case xlcInsert:
                case xlcEditDelete:
                    SelectedSheet.Shift(SelectedSheet.Selection, Convert.ToInt32(Arg(0) ?? 2), (xlFunction & ~xlIntl) == xlcInsert);
                    return true;
                case xlcDefineName:
                    return DefineName((string)Arg(0), (ExcelReference)Arg(1), Arg(6) is true);
                case xlcDeleteName:
                    return DeleteName((string)Arg(0));
                case xlcWorkbookDelete:
                    (Arg(0) == null ? ActiveSheet : FindSheet((string)Arg(0))).Delete();
                    return true;
                case xlcWorkbookMove:
                    var moved = FindSheet((string)Arg(0));
                    moved.Workbook.MoveSheet(moved, Convert.ToInt32(Arg(2)) - 1);
                    return true;
                case xlcWorkbookSelect:
                    var first = Arg(0) is object[,] selected ? selected[0, 0] : Arg(0);
                    FindSheet((string)first).Activate();
                    return true;
                case xlcActivate:
                    App.Workbooks[Arg(0)].Activate();
                    return true;
                case xlcEcho:
                    App.ScreenUpdating = Arg(0) is bool echo ? echo : !App.ScreenUpdating;
                    return true;
                case xlcOptionsCalculation:
                    // Only the number is stored, for GET.DOCUMENT(14) to report; unlike Excel, no
                    // calculation mode actually changes.
                    _calculation = Convert.ToInt32(Arg(0));
                    return true;
                case xlcFontProperties:
                case xlcBorder:
                case xlcAlignment:
                case xlcColumnWidth:
                case xlcRowHeight:
                    return true;
                default:
                    throw new XlCallException(XlReturn.XlReturnInvXlfn);
            }
        }

        private static WorksheetClass SelectedSheet => _selectedSheet != null && App.AllSheets.Contains(_selectedSheet) ? _selectedSheet : ActiveSheet;

        private static string FullName(WorksheetClass sheet) => $"[{sheet.Workbook.Name}]{sheet.Name}";

        /// <summary>Finds a sheet by "[Book]Sheet", "'[Book]Sheet'" or "Sheet" (in the active workbook).</summary>
        private static WorksheetClass FindSheet(string name)
        {
            name = name.Trim('\'').Replace("''", "'");
            var book = name.StartsWith("[") ? App.OpenWorkbooks.FirstOrDefault(w => string.Equals(w.Name, name.Substring(1, name.IndexOf(']') - 1), StringComparison.OrdinalIgnoreCase)) : ActiveBook;
            var sheetName = name.Substring(name.IndexOf(']') + 1);
            return book?.SheetList.FirstOrDefault(s => string.Equals(s.Name, sheetName, StringComparison.OrdinalIgnoreCase))
                ?? throw new XlCallException(XlReturn.XlReturnFailed);
        }

        private static WorksheetClass Sheet(ExcelReference reference) => App.AllSheets.FirstOrDefault(s => s.SheetId == reference.SheetId.ToInt64())
            ?? throw new XlCallException(XlReturn.XlReturnFailed);

        internal static RangeClass ToRange(ExcelReference reference) => Areas(reference).First();

        internal static IEnumerable<RangeClass> Areas(ExcelReference reference)
        {
            var sheet = Sheet(reference);
            return reference.AreaList.Select(a => (RangeClass)sheet.Range[Address(a.RowFirst, a.ColumnFirst), Address(a.RowLast, a.ColumnLast)]).ToList();
        }

        private static string Address(int row, int column)
        {
            var letters = "";
            for (var n = column + 1; n > 0; n = (n - 1) / 26) letters = (char)('A' + (n - 1) % 26) + letters;
            return letters + (row + 1);
        }

        private static ExcelReference ToReference(RangeClass range) => new ExcelReference(range.RowFirst - 1, range.RowLast - 1, range.ColumnFirst - 1, range.ColumnLast - 1, new IntPtr(range.Sheet.SheetId));

        /// <summary>GET.CELL: 6 = formula (or constant) text, 7 = number format, 48 = has a formula.</summary>
        private static object GetCell(int type, ExcelReference reference)
        {
            var cell = (Range)ToRange(reference)[1, 1];
            switch (type)
            {
                case 6: return (string)cell.Formula;
                case 7: return (string)cell.NumberFormat;
                case 48: return ((string)cell.Formula).StartsWith("=");
                // Every other GET.CELL type gives #VALUE! here, whereas Excel answers many more
                // types.
                default: return ExcelError.ExcelErrorValue;
            }
        }

        /// <summary>GET.DOCUMENT: 3 = sheet type (1, worksheet), 14 = calculation mode, 76 = "[Book]Sheet" of the active sheet, 88 = active workbook name.</summary>
        private static object GetDocument(int type, string name)
        {
            switch (type)
            {
                case 3: FindSheet(name ?? FullName(ActiveSheet)); return 1.0;
                case 14: return (double)_calculation;
                case 76: return FullName(ActiveSheet);
                case 88: return ActiveBook.Name;
                // Every other GET.DOCUMENT type gives #VALUE! here, unlike Excel.
                default: return ExcelError.ExcelErrorValue;
            }
        }

        /// <summary>EVALUATE of a name: "!name" (active sheet), "='Sheet'!name" or "name"; gives its reference or #NAME?.</summary>
        private static object Evaluate(string text)
        {
            text = text.TrimStart('=');
            var bang = text.LastIndexOf('!');
            var sheet = bang > 0 ? FindSheet(text.Substring(0, bang)) : ActiveSheet;
            try
            {
                return ToReference(sheet.Parse(text.Substring(bang + 1)));
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                return ExcelError.ExcelErrorName;
            }
        }

        /// <summary>DEFINE.NAME(name, reference, ..., local): a sheet-local or workbook name.</summary>
        private static bool DefineName(string name, ExcelReference reference, bool local)
        {
            var sheet = Sheet(reference);
            var area = (reference.RowFirst, reference.RowLast, reference.ColumnFirst, reference.ColumnLast);
            if (local) sheet.LocalNames[name] = area;
            else sheet.Workbook.DefinedNames[name] = (sheet, area.RowFirst, area.RowLast, area.ColumnFirst, area.ColumnLast);
            return true;
        }

        /// <summary>DELETE.NAME("name") removes a workbook name (or the active sheet's), "'Sheet'!name" a sheet-local one.</summary>
        private static bool DeleteName(string name)
        {
            var bang = name.LastIndexOf('!');
            if (bang > 0) return FindSheet(name.Substring(0, bang)).LocalNames.Remove(name.Substring(bang + 1));
            return ActiveBook.DefinedNames.Remove(name) || ActiveSheet.LocalNames.Remove(name);
        }

        private static bool ReplaceInFormulas(WorksheetClass sheet, string find, string replace)
        {
            var found = false;
            foreach (var cell in sheet.UsedRange.Cast<Range>().Where(c => ((string)c.Formula).Contains(find)).ToList())
            {
                cell.Formula = ((string)cell.Formula).Replace(find, replace);
                found = true;
            }
            return found;
        }
    }
}
