// Stand-in for Excel itself: an in-memory Application / Workbook / Worksheet / Range behind the interop
// interfaces. Host actions (Workbooks.Add/Open, Activate, writing a cell, Close, SaveAs ...) raise the
// application events the add-ins subscribe to.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Excel
{
    public partial class ApplicationClass : Application
    {
        /// <summary>
        /// Unlike Excel, a formula is worked out only when it is written, as quoted text, a number
        /// or the value of one referenced cell, and it is never recalculated. Nothing is read from
        /// or written to disk, and window handles are numbers from a counter, not real windows.
        /// </summary>
        private static int _nextHwnd = 0x1000;
        internal static int NextHwnd() => ++_nextHwnd;
        internal readonly List<WorkbookClass> OpenWorkbooks = new List<WorkbookClass>();
        private WorkbookClass _active;
        private bool _interactive = true;
        private int _bookCount;

        public event AppEvents_SheetChangeEventHandler SheetChange;
        public event AppEvents_SheetActivateEventHandler SheetActivate;
        public event AppEvents_SheetDeactivateEventHandler SheetDeactivate;
        public event AppEvents_SheetBeforeDeleteEventHandler SheetBeforeDelete;
        public event AppEvents_WorkbookOpenEventHandler WorkbookOpen;
        public event AppEvents_WorkbookActivateEventHandler WorkbookActivate;
        public event AppEvents_WorkbookDeactivateEventHandler WorkbookDeactivate;
        public event AppEvents_WorkbookBeforeCloseEventHandler WorkbookBeforeClose;
        public event AppEvents_WorkbookBeforeSaveEventHandler WorkbookBeforeSave;
        public event AppEvents_WorkbookAfterSaveEventHandler WorkbookAfterSave;
        public event AppEvents_WorkbookNewSheetEventHandler WorkbookNewSheet;
        public event AppEvents_WindowActivateEventHandler WindowActivate;

        public ApplicationClass() { Workbooks = new WorkbooksClass(this); }

        public Workbooks Workbooks { get; }
        public Workbook ActiveWorkbook => _active;
        public dynamic ActiveSheet => _active?.ActiveSheet;
        public Window ActiveWindow => _active?.Window;
        public Range ActiveCell => _active?.ActiveWorksheet.ActiveCell;
        public Windows Windows => new WindowsClass(OpenWorkbooks.Select(w => (Window)w.Window));
        public ProtectedViewWindows ProtectedViewWindows { get; } = new ProtectedViewWindows();
        public AddIns AddIns { get; } = new AddIns();
        public COMAddIns COMAddIns { get; } = new COMAddIns();
        public LanguageSettingsClass LanguageSettings { get; } = new LanguageSettingsClass();
        public bool DisplayAlerts { get; set; } = true;
        public bool ScreenUpdating { get; set; } = true;
        /// <summary>
        /// This is true even while IsEditingCell is set; Excel reports false while a cell is being
        /// edited.
        /// </summary>
        public bool Ready => true;
        public int Hwnd { get; } = NextHwnd();
        public string Path { get; set; } = AppDomain.CurrentDomain.BaseDirectory;
        public string Version { get; set; } = "16.0";
        public string DecimalSeparator { get; set; } = ".";
        public string ThousandsSeparator { get; set; } = ",";
        /// <summary>Set by the host while a cell is being edited: Interactive cannot be set then (as in Excel).</summary>
        public bool IsEditingCell { get; set; }
        /// <summary>The file name GetSaveAsFilename answers; null answers false (cancelled).</summary>
        public string SaveAsFilenameAnswer { get; set; }
        public FileDialog SaveAsDialog { get; } = new FileDialog();

        public bool Interactive
        {
            get => _interactive;
            set { if (IsEditingCell) throw new COMException("Exception from HRESULT: 0x800AC472"); _interactive = value; }
        }

        /// <summary>
        /// InitialFilename and FileFilter are ignored and no dialog is shown; the answer is only
        /// what the host set beforehand.
        /// </summary>
        public dynamic GetSaveAsFilename(object InitialFilename = null, object FileFilter = null) => (object)SaveAsFilenameAnswer ?? false;

        /// <summary>
        /// Every dialog type gives the same SaveAsDialog object, unlike Excel, which gives a dialog
        /// of the requested type.
        /// </summary>
        public FileDialog get_FileDialog(MsoFileDialogType fileDialogType) => SaveAsDialog;

        public void Quit()
        {
            // Each workbook is closed without saving and without asking, whatever DisplayAlerts
            // holds, where Excel would prompt about unsaved changes. A close that
            // WorkbookBeforeClose cancels leaves that workbook open.
            foreach (var workbook in OpenWorkbooks.ToList()) workbook.Close(false);
        }

        internal WorkbookClass NewWorkbook(string fullName)
        {
            var workbook = new WorkbookClass(this, fullName ?? $"Book{++_bookCount}");
            OpenWorkbooks.Add(workbook);
            ActivateWorkbook(workbook, true);
            return workbook;
        }

        internal void ActivateWorkbook(WorkbookClass workbook, bool opened)
        {
            if (_active == workbook && !opened) return;
            if (_active != null && _active != workbook) WorkbookDeactivate?.Invoke(_active);
            _active = workbook;
            if (opened) WorkbookOpen?.Invoke(workbook);
            WorkbookActivate?.Invoke(workbook);
            WindowActivate?.Invoke(workbook, workbook.Window);
        }

        internal bool CloseWorkbook(WorkbookClass workbook)
        {
            var cancel = false;
            WorkbookBeforeClose?.Invoke(workbook, ref cancel);
            if (cancel) return false;
            if (_active == workbook) WorkbookDeactivate?.Invoke(workbook);
            OpenWorkbooks.Remove(workbook);
            if (_active == workbook)
            {
                _active = null;
                if (OpenWorkbooks.Count > 0) ActivateWorkbook(OpenWorkbooks.Last(), false);
            }
            return true;
        }

        internal bool BeforeSave(WorkbookClass workbook, bool saveAsUi)
        {
            var cancel = false;
            WorkbookBeforeSave?.Invoke(workbook, saveAsUi, ref cancel);
            return !cancel;
        }

        internal void AfterSave(WorkbookClass workbook) => WorkbookAfterSave?.Invoke(workbook, true);
        internal void OnSheetChange(WorksheetClass sheet, Range target) => SheetChange?.Invoke(sheet, target);
        internal void OnSheetActivate(WorksheetClass sheet) => SheetActivate?.Invoke(sheet);
        internal void OnSheetDeactivate(WorksheetClass sheet) => SheetDeactivate?.Invoke(sheet);
        internal void OnSheetBeforeDelete(WorksheetClass sheet) => SheetBeforeDelete?.Invoke(sheet);
        internal void OnNewSheet(WorkbookClass workbook, WorksheetClass sheet) => WorkbookNewSheet?.Invoke(workbook, sheet);

        /// <summary>Every sheet of every open workbook (ExcelDna's sheet ids resolve through this).</summary>
        internal IEnumerable<WorksheetClass> AllSheets => OpenWorkbooks.SelectMany(w => w.SheetList);
    }

    public class WorkbooksClass : Workbooks
    {
        private readonly ApplicationClass _application;
        internal WorkbooksClass(ApplicationClass application) { _application = application; }

        public int Count => _application.OpenWorkbooks.Count;

        public Workbook this[object Index] => Index is string name
            ? _application.OpenWorkbooks.FirstOrDefault(w => string.Equals(w.Name, name, StringComparison.OrdinalIgnoreCase))
                ?? throw new COMException("Exception from HRESULT: 0x8002000B (DISP_E_BADINDEX)")
            : _application.OpenWorkbooks[Convert.ToInt32(Index) - 1];

        /// <summary>
        /// Template is ignored, so the new workbook is always blank with one sheet.
        /// </summary>
        public Workbook Add(object Template = null) => _application.NewWorkbook(null);

        /// <summary>Opens (as a new in-memory workbook named after the file) or activates an open one.</summary>
        public Workbook Open(string Filename)
        {
            var open = _application.OpenWorkbooks.FirstOrDefault(w => string.Equals(w.FullName, Filename, StringComparison.OrdinalIgnoreCase));
            // The file is not read. An unknown path gives an empty one-sheet workbook, where Excel
            // would load the file or fail if it is missing.
            if (open == null) return _application.NewWorkbook(Filename);
            open.Activate();
            return open;
        }

        public IEnumerator GetEnumerator() => _application.OpenWorkbooks.ToList().GetEnumerator();
    }

    public class WorkbookClass : Workbook
    {
        private readonly ApplicationClass _application;
        internal readonly List<WorksheetClass> SheetList = new List<WorksheetClass>();
        /// <summary>Workbook-level defined names (ExcelDna's xlcDefineName/xlcDeleteName and xlfEvaluate use these).</summary>
        internal readonly Dictionary<string, (WorksheetClass Sheet, int RowFirst, int RowLast, int ColumnFirst, int ColumnLast)> DefinedNames
            = new Dictionary<string, (WorksheetClass, int, int, int, int)>(StringComparer.OrdinalIgnoreCase);
        internal WorksheetClass ActiveWorksheet;
        private int _sheetCount;

        internal WorkbookClass(ApplicationClass application, string fullName)
        {
            _application = application;
            SetFullName(fullName);
            Window = new WindowClass(this);
            Sheets = new SheetsClass(this);
            ActiveWorksheet = NewSheet(null, 0);
        }

        public string Name { get; private set; }
        public string FullName { get; private set; }
        public bool Saved { get; set; } = true;
        public bool ReadOnly { get; set; }
        public bool ProtectStructure { get; set; }
        public dynamic ActiveSheet => ActiveWorksheet;
        public Sheets Sheets { get; }
        public Sheets Worksheets => Sheets;
        public Windows Windows => new WindowsClass(new Window[] { Window });
        internal WindowClass Window { get; }
        public Application Application => _application;
        public dynamic CustomDocumentProperties { get; } = new DocumentProperties();

        public void Activate() => _application.ActivateWorkbook(this, false);

        public void Close(object SaveChanges = null, object Filename = null, object RouteWorkbook = null)
        {
            // Only SaveChanges true together with a Filename saves. Excel also saves to the
            // existing path when no Filename is given, and may ask about unsaved changes when
            // SaveChanges is omitted.
            if (SaveChanges is true && Filename is string path) SaveAs(path);
            _application.CloseWorkbook(this);
        }

        /// <summary>
        /// Nothing is written to disk: the workbook is only renamed and marked saved. The
        /// before-save event always gets SaveAsUI false, and the after-save event always reports
        /// success.
        /// </summary>
        public void SaveAs(object Filename = null)
        {
            if (!_application.BeforeSave(this, false)) return;
            SetFullName(Filename as string ?? FullName);
            Saved = true;
            _application.AfterSave(this);
        }

        private void SetFullName(string fullName)
        {
            FullName = fullName;
            Name = System.IO.Path.GetFileName(fullName);
        }

        internal WorksheetClass NewSheet(string name, int position)
        {
            var sheet = new WorksheetClass(this, name ?? $"Sheet{++_sheetCount}");
            SheetList.Insert(position, sheet);
            return sheet;
        }

        internal void ActivateSheet(WorksheetClass sheet)
        {
            if (ActiveWorksheet == sheet) return;
            var previous = ActiveWorksheet;
            ActiveWorksheet = sheet;
            if (_application.ActiveWorkbook != this) return;
            if (previous != null) _application.OnSheetDeactivate(previous);
            _application.OnSheetActivate(sheet);
        }

        internal void MoveSheet(WorksheetClass sheet, int position)
        {
            SheetList.Remove(sheet);
            SheetList.Insert(Math.Min(Math.Max(position, 0), SheetList.Count), sheet);
        }

        internal void DeleteSheet(WorksheetClass sheet)
        {
            _application.OnSheetBeforeDelete(sheet);
            var index = SheetList.IndexOf(sheet);
            SheetList.Remove(sheet);
            // Excel refuses to delete a workbook's only visible sheet and, with DisplayAlerts on,
            // asks first; no such check or prompt is made here.
            if (ActiveWorksheet == sheet) ActivateSheet(SheetList[Math.Max(0, index - 1)]);
        }

        internal void Changed(WorksheetClass sheet, Range target)
        {
            Saved = false;
            _application.OnSheetChange(sheet, target);
        }

        internal void AddedSheet(WorksheetClass sheet)
        {
            _application.OnNewSheet(this, sheet);
            ActivateSheet(sheet);
        }
    }

    public class SheetsClass : Sheets
    {
        private readonly WorkbookClass _workbook;
        internal SheetsClass(WorkbookClass workbook) { _workbook = workbook; }

        public int Count => _workbook.SheetList.Count;

        public dynamic this[object Index] => Index is string name
            ? _workbook.SheetList.FirstOrDefault(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase))
                ?? throw new COMException("Exception from HRESULT: 0x8002000B (DISP_E_BADINDEX)")
            : _workbook.SheetList[Convert.ToInt32(Index) - 1];

        /// <summary>Adds a sheet before/after the given sheet (default: before the active one) and activates it.</summary>
        public dynamic Add(object Before = null, object After = null, object Count = null, object Type = null)
        {
            var position = After is WorksheetClass after ? _workbook.SheetList.IndexOf(after) + 1
                : _workbook.SheetList.IndexOf(Before as WorksheetClass ?? _workbook.ActiveWorksheet);
            // Count and Type are ignored, so exactly one worksheet is added, where Excel adds
            // Count sheets of the given type.
            var sheet = _workbook.NewSheet(null, Math.Max(0, position));
            _workbook.AddedSheet(sheet);
            return sheet;
        }

        public IEnumerator GetEnumerator() => _workbook.SheetList.ToList().GetEnumerator();
    }

    /// <summary>Worksheet.Range[a] / Range[a, b]: A1 text ("B2", "A1:C3", "A1,C3", a defined name) or Range objects.</summary>
    public class RangeIndexer
    {
        private readonly WorksheetClass _sheet;
        internal RangeIndexer(WorksheetClass sheet) { _sheet = sheet; }

        public Range this[object Cell1, object Cell2 = null]
        {
            get
            {
                var first = ToRange(Cell1);
                if (Cell2 == null) return first;
                var second = ToRange(Cell2);
                return new RangeClass(_sheet, Math.Min(first.RowFirst, second.RowFirst), Math.Max(first.RowLast, second.RowLast),
                    Math.Min(first.ColumnFirst, second.ColumnFirst), Math.Max(first.ColumnLast, second.ColumnLast));
            }
        }

        private RangeClass ToRange(object cell) => cell as RangeClass ?? _sheet.Parse((string)cell);
    }

    public partial class WorksheetClass : Worksheet
    {
        private static long _nextSheetId = 0x7000;
        internal readonly Dictionary<(int Row, int Column), CellData> CellMap = new Dictionary<(int, int), CellData>();
        private readonly WorkbookClass _workbook;
        private string _name;

        internal WorksheetClass(WorkbookClass workbook, string name)
        {
            _workbook = workbook;
            _name = name;
            Range = new RangeIndexer(this);
        }

        /// <summary>The id ExcelDna's xlSheetId / ExcelReference.SheetId uses for this sheet.</summary>
        public long SheetId { get; } = ++_nextSheetId;
        internal WorkbookClass Workbook => _workbook;
        private RangeClass _selection;
        internal RangeClass Selection { get => _selection ?? new RangeClass(this, 1, 1, 1, 1); set => _selection = value; }
        internal Range ActiveCell => new RangeClass(this, Selection.RowFirst, Selection.RowFirst, Selection.ColumnFirst, Selection.ColumnFirst);
        /// <summary>Names local to this sheet (0-based rows/columns, as ExcelReference).</summary>
        internal readonly Dictionary<string, (int RowFirst, int RowLast, int ColumnFirst, int ColumnLast)> LocalNames
            = new Dictionary<string, (int, int, int, int)>(StringComparer.OrdinalIgnoreCase);

        public string Name
        {
            get => _name;
            set
            {
                // Only length and duplicates are checked; Excel also rejects an empty name and the
                // characters : \ / ? * [ ].
                if (value.Length > 31 || _workbook.SheetList.Any(s => s != this && string.Equals(s.Name, value, StringComparison.OrdinalIgnoreCase)))
                    throw new COMException("You typed an invalid name for a sheet or chart.");
                _name = value;
            }
        }

        public int Index => _workbook.SheetList.IndexOf(this) + 1;
        public dynamic Parent => _workbook;
        public Application Application => _workbook.Application;
        public XlSheetVisibility Visible { get; set; } = XlSheetVisibility.xlSheetVisible;
        /// <summary>
        /// ProtectContents and the workbook's ProtectStructure are only stored: writes, inserts and
        /// sheet changes still go through, unlike Excel.
        /// </summary>
        public bool ProtectContents { get; set; }
        public Tab Tab { get; } = new Tab();
        public Range Cells => new RangeClass(this, 1, 1048576, 1, 16384);
        public RangeIndexer Range { get; }
        public CustomProperties CustomProperties { get; } = new CustomPropertiesClass();
        public AutoFilter AutoFilter { get; set; }

        public Range UsedRange => CellMap.Count == 0 ? new RangeClass(this, 1, 1, 1, 1)
            : new RangeClass(this, CellMap.Keys.Min(k => k.Row), CellMap.Keys.Max(k => k.Row), CellMap.Keys.Min(k => k.Column), CellMap.Keys.Max(k => k.Column));

        public void Activate()
        {
            _workbook.Activate();
            _workbook.ActivateSheet(this);
        }

        /// <summary>Copies the sheet (cells, properties) next to After/before Before, named "Name (2)" cut to 31 characters.</summary>
        public void Copy(object Before = null, object After = null)
        {
            // Without Before or After, the copy goes to the end of this workbook, whereas Excel
            // puts it in a new workbook. Column widths and row heights are not copied.
            var position = After is WorksheetClass after ? after.Index : Before is WorksheetClass before ? before.Index - 1 : _workbook.SheetList.Count;
            var number = 2;
            string name;
            do name = $"{_name} ({number++})"; while (_workbook.SheetList.Any(s => s.Name == (name.Length > 31 ? name.Substring(0, 31) : name)));
            var copy = _workbook.NewSheet(name.Length > 31 ? name.Substring(0, 31) : name, position);
            foreach (var cell in CellMap) copy.CellMap[cell.Key] = cell.Value.Clone();
            foreach (CustomProperty property in CustomProperties) copy.CustomProperties.Add(property.Name, property.Value);
            _workbook.AddedSheet(copy);
        }

        public void Delete() => _workbook.DeleteSheet(this);

        internal CellData GetCell(int row, int column) => CellMap.TryGetValue((row, column), out var cell) ? cell : null;

        internal void SetCell(int row, int column, Action<CellData> change)
        {
            if (!CellMap.TryGetValue((row, column), out var cell)) cell = CellMap[(row, column)] = new CellData();
            change(cell);
            if (cell.IsEmpty) CellMap.Remove((row, column));
        }

        internal void Changed(Range target)
        {
            OnChange(target);
            _workbook.Changed(this, target);
        }

        /// <summary>Inserts (or deletes) the cells of a range, shifting the others: 1 = sideways, 2 = vertically, 3 = whole rows, 4 = whole columns.</summary>
        internal void Shift(RangeClass range, int direction, bool insert)
        {
            var vertical = direction == 2 || direction == 3;
            var whole = direction >= 3;
            var size = vertical ? range.RowLast - range.RowFirst + 1 : range.ColumnLast - range.ColumnFirst + 1;
            var moved = new Dictionary<(int Row, int Column), CellData>();
            foreach (var cell in CellMap)
            {
                var (row, column) = cell.Key;
                var along = vertical ? row : column;
                var across = vertical ? column : row;
                var inBand = whole || (vertical ? across >= range.ColumnFirst && across <= range.ColumnLast : across >= range.RowFirst && across <= range.RowLast);
                var start = vertical ? range.RowFirst : range.ColumnFirst;
                if (inBand && !insert && along >= start && along < start + size) continue;
                if (inBand && along >= start + (insert ? 0 : size)) along += insert ? size : -size;
                moved[vertical ? (along, column) : (row, along)] = cell.Value;
            }
            CellMap.Clear();
            foreach (var cell in moved) CellMap[cell.Key] = cell.Value;
            Changed(range);
        }

        private static readonly Regex CellPattern = new Regex(@"^\$?([A-Za-z]{1,3})\$?(\d+)$");

        /// <summary>Parses "B2", "$A$1:C3", "Sheet1!A1" or a defined name into a range of this sheet.</summary>
        internal RangeClass Parse(string address)
        {
            if (address.Contains(","))
            {
                var parts = address.Split(',').Select(Parse).ToList();
                var range = parts[0];
                range.MoreAreas.AddRange(parts.Skip(1));
                return range;
            }
            // Any sheet name before ! is dropped and the address is read against this sheet, where
            // Excel rejects another sheet's address. Whole columns or rows such as A:A, and R1C1
            // text, are not understood and throw.
            var text = address.Contains("!") ? address.Substring(address.LastIndexOf('!') + 1) : address;
            var corners = text.Split(':').Select(t => CellPattern.Match(t)).ToList();
            if (corners.All(m => m.Success))
            {
                var rows = corners.Select(m => int.Parse(m.Groups[2].Value)).ToList();
                var columns = corners.Select(m => ColumnNumber(m.Groups[1].Value)).ToList();
                return new RangeClass(this, rows.Min(), rows.Max(), columns.Min(), columns.Max());
            }
            if (LocalNames.TryGetValue(text, out var local))
                return new RangeClass(this, local.RowFirst + 1, local.RowLast + 1, local.ColumnFirst + 1, local.ColumnLast + 1);
            if (_workbook.DefinedNames.TryGetValue(text, out var name))
                return new RangeClass(name.Sheet, name.RowFirst + 1, name.RowLast + 1, name.ColumnFirst + 1, name.ColumnLast + 1);
            throw new COMException("Exception from HRESULT: 0x800A03EC");
        }

        private static int ColumnNumber(string letters) => letters.ToUpperInvariant().Aggregate(0, (n, c) => n * 26 + c - 'A' + 1);
    }

    /// <summary>One cell: a constant or a formula (with its value), and its number format.</summary>
    internal class CellData
    {
        public object Value;
        public string Formula;
        public string NumberFormat = "General";
        public Dictionary<string, object> Styles = new Dictionary<string, object>();

        public bool IsEmpty => Value == null && Formula == null && NumberFormat == "General" && Styles.Count == 0;

        public CellData Clone()
        {
            var clone = (CellData)MemberwiseClone();
            clone.Styles = new Dictionary<string, object>(Styles);
            return clone;
        }

        /// <summary>Text starting with "=" is a formula (its value: a literal, or the referenced cell's value); else a constant.</summary>
        public void Set(object value, WorksheetClass sheet)
        {
            Formula = null;
            Value = Normalise(value);
            if (!(value is string text) || !text.StartsWith("=")) return;
            Formula = text;
            var body = text.Substring(1).Trim();
            Value = body.StartsWith("\"") && body.EndsWith("\"") && body.Length > 1 ? body.Substring(1, body.Length - 2)
                : double.TryParse(body, NumberStyles.Float, CultureInfo.InvariantCulture, out var number) ? number
                : TryReference(body, sheet);
        }

        private static object TryReference(string body, WorksheetClass sheet)
        {
            try
            {
                var target = sheet.Parse(body);
                return sheet.GetCell(target.RowFirst, target.ColumnFirst)?.Value;
            }
            catch (COMException)
            {
                return null;
            }
        }

        private static object Normalise(object value)
        {
            switch (value)
            {
                case null: return null;
                case string s: return s.Length == 0 ? null : s;
                case bool _: case DateTime _: return value;
                case IConvertible c when value.GetType().IsPrimitive || value is decimal: return c.ToDouble(CultureInfo.InvariantCulture);
                default: return value.ToString();
            }
        }

        public string FormulaText => Formula ?? (Value is double d ? d.ToString(CultureInfo.InvariantCulture) : Value is DateTime t ? t.ToOADate().ToString(CultureInfo.InvariantCulture) : Value?.ToString() ?? "");
    }

    public partial class RangeClass : Range
    {
        internal readonly WorksheetClass Sheet;
        internal readonly int RowFirst, RowLast, ColumnFirst, ColumnLast;
        internal readonly List<RangeClass> MoreAreas = new List<RangeClass>();
        private char _countBy;

        internal RangeClass(WorksheetClass sheet, int rowFirst, int rowLast, int columnFirst, int columnLast)
        {
            Sheet = sheet;
            RowFirst = rowFirst;
            RowLast = rowLast;
            ColumnFirst = columnFirst;
            ColumnLast = columnLast;
        }

        private int RowCount => RowLast - RowFirst + 1;
        private int ColumnCount => ColumnLast - ColumnFirst + 1;
        private bool IsSingleCell => RowCount == 1 && ColumnCount == 1 && MoreAreas.Count == 0;

        /// <summary>Cells[row, column], 1-based and relative to the range's top-left cell (a single index runs across rows).</summary>
        public dynamic this[object RowIndex, object ColumnIndex = null]
        {
            get
            {
                if (ColumnIndex is System.Reflection.Missing) ColumnIndex = null;
                var row = Convert.ToInt32(RowIndex);
                if (ColumnIndex == null && _countBy == 'r') return new RangeClass(Sheet, RowFirst + row - 1, RowFirst + row - 1, ColumnFirst, ColumnLast) { _countBy = 'r' };
                if (ColumnIndex == null && _countBy == 'c') return new RangeClass(Sheet, RowFirst, RowLast, ColumnFirst + row - 1, ColumnFirst + row - 1) { _countBy = 'c' };
                if (ColumnIndex == null)
                    return new RangeClass(Sheet, RowFirst + (row - 1) / ColumnCount, RowFirst + (row - 1) / ColumnCount, ColumnFirst + (row - 1) % ColumnCount, ColumnFirst + (row - 1) % ColumnCount);
                var column = Convert.ToInt32(ColumnIndex);
                return new RangeClass(Sheet, RowFirst + row - 1, RowFirst + row - 1, ColumnFirst + column - 1, ColumnFirst + column - 1);
            }
        }

        public dynamic Value
        {
            get => Read(c => c?.Value);
            set => Write((object)value, (c, v) => c.Set(v, Sheet), true);
        }

        public dynamic Value2
        {
            get => Read(c => c?.Value is DateTime t ? t.ToOADate() : c?.Value);
            set => Write((object)value, (c, v) => c.Set(v, Sheet), true);
        }

        public dynamic Formula
        {
            get => Read(c => c?.FormulaText ?? "");
            set => Write((object)value, (c, v) => c.Set(v, Sheet), true);
        }

        public dynamic FormulaLocal
        {
            get => Formula;
            set => Formula = value;
        }

        public dynamic NumberFormat
        {
            get => Read(c => c?.NumberFormat ?? "General");
            set => Write((object)value, (c, v) => c.NumberFormat = v?.ToString() ?? "General", false);
        }

        public int Row => RowFirst;
        public int Column => ColumnFirst;
        /// <summary>Cells, or rows / columns for the ranges Rows and Columns give.</summary>
        public int Count => _countBy == 'r' ? RowCount : _countBy == 'c' ? ColumnCount : RowCount * ColumnCount + MoreAreas.Sum(a => a.Count);
        public Range Rows => new RangeClass(Sheet, RowFirst, RowLast, ColumnFirst, ColumnLast) { _countBy = 'r' };
        public Range Columns => new RangeClass(Sheet, RowFirst, RowLast, ColumnFirst, ColumnLast) { _countBy = 'c' };
        public Range Cells => this;
        public Areas Areas => new AreasClass(new[] { this }.Concat(MoreAreas).Select(a => new RangeClass(Sheet, a.RowFirst, a.RowLast, a.ColumnFirst, a.ColumnLast)).ToList<Range>());
        /// <summary>
        /// This always throws, even when other cells' formulas refer to this range; Excel throws
        /// only when there are no dependents.
        /// </summary>
        public Range Dependents => throw new COMException("No cells were found.");
        public Worksheet Worksheet => Sheet;
        public dynamic Parent => Sheet;

        public dynamic Select()
        {
            Sheet.Activate();
            Sheet.Selection = this;
            Sheet.OnSelectionChange(this);
            return true;
        }

        /// <summary>One cell gives its value; more give a 1-based object[,] as Excel does.</summary>
        private object Read(Func<CellData, object> read)
        {
            if (IsSingleCell) return read(Sheet.GetCell(RowFirst, ColumnFirst));
            var values = Array.CreateInstance(typeof(object), new[] { RowCount, ColumnCount }, new[] { 1, 1 });
            for (var r = 0; r < RowCount; r++)
                for (var c = 0; c < ColumnCount; c++)
                    values.SetValue(read(Sheet.GetCell(RowFirst + r, ColumnFirst + c)), r + 1, c + 1);
            return values;
        }

        /// <summary>A 2-D array is written cell by cell from its top-left, anything else into every cell.</summary>
        private void Write(object value, Action<CellData, object> write, bool isChange)
        {
            foreach (var area in new[] { this }.Concat(MoreAreas))
                for (var r = 0; r < area.RowCount; r++)
                    for (var c = 0; c < area.ColumnCount; c++)
                    {
                        // A smaller 2-D array leaves the extra cells empty, where Excel fills them
                        // with #N/A. A 1-D array is not spread along a row as in Excel but given
                        // whole to every cell.
                        var cellValue = value is Array array && array.Rank == 2
                            ? (r < array.GetLength(0) && c < array.GetLength(1) ? array.GetValue(array.GetLowerBound(0) + r, array.GetLowerBound(1) + c) : null)
                            : value;
                        Sheet.SetCell(area.RowFirst + r, area.ColumnFirst + c, cell => write(cell, cellValue));
                    }
            if (isChange) Sheet.Changed(this);
        }

        public IEnumerator GetEnumerator()
        {
            for (var r = RowFirst; r <= RowLast; r++)
                for (var c = ColumnFirst; c <= ColumnLast; c++)
                    yield return new RangeClass(Sheet, r, r, c, c);
        }

    }

    public class AreasClass : Areas
    {
        private readonly List<Range> _areas;
        internal AreasClass(List<Range> areas) { _areas = areas; }
        public int Count => _areas.Count;
        public Range this[int Index] => _areas[Index - 1];
        public IEnumerator GetEnumerator() => _areas.GetEnumerator();
    }

    public class WindowClass : Window
    {
        private readonly WorkbookClass _workbook;
        private object _caption;
        internal WindowClass(WorkbookClass workbook) { _workbook = workbook; }
        public dynamic Caption { get => _caption ?? _workbook.Name; set => _caption = value; }
        public int Hwnd { get; } = ApplicationClass.NextHwnd();
        public void Activate() => _workbook.Activate();
    }

    public class WindowsClass : Windows
    {
        private readonly List<Window> _windows;
        internal WindowsClass(IEnumerable<Window> windows) { _windows = windows.ToList(); }
        public int Count => _windows.Count;
        public Window this[object Index] => _windows[Convert.ToInt32(Index) - 1];
        public IEnumerator GetEnumerator() => _windows.GetEnumerator();
    }

    public class ProtectedViewWindow
    {
        public Workbook Workbook { get; set; }
    }

    public class ProtectedViewWindows : IEnumerable
    {
        public List<ProtectedViewWindow> Items { get; } = new List<ProtectedViewWindow>();
        public int Count => Items.Count;
        public IEnumerator GetEnumerator() => Items.GetEnumerator();
    }

    public class AddIn
    {
        public string Name { get; set; }
        public string Title { get; set; }
        public bool IsOpen { get; set; }
    }

    public class AddIns : IEnumerable
    {
        public List<AddIn> Items { get; } = new List<AddIn>();
        public int Count => Items.Count;
        public IEnumerator GetEnumerator() => Items.GetEnumerator();
    }

    /// <summary>Worksheet.Tab: Color is false (no colour) or an OLE colour number.</summary>
    public class Tab
    {
        public dynamic Color { get; set; } = false;
    }

    public class Filter
    {
        public bool On { get; set; }
        public dynamic Criteria1 { get; set; }
        public dynamic Criteria2 { get; set; }
        public XlAutoFilterOperator Operator { get; set; }
    }

    public class Filters : IEnumerable
    {
        public List<Filter> Items { get; } = new List<Filter>();
        public int Count => Items.Count;
        public Filter this[int Index] => Items[Index - 1];
        public IEnumerator GetEnumerator() => Items.GetEnumerator();
    }

    public class AutoFilter
    {
        public Filters Filters { get; } = new Filters();
        public void ShowAllData() { foreach (var filter in Filters.Items) filter.On = false; }
    }

    public class CustomPropertiesClass : CustomProperties
    {
        internal readonly List<CustomPropertyClass> Items = new List<CustomPropertyClass>();

        public CustomProperty Add(string Name, object Value)
        {
            var property = new CustomPropertyClass(this) { Name = Name, Value = Value };
            Items.Add(property);
            return property;
        }

        public int Count => Items.Count;
        public IEnumerator GetEnumerator() => Items.ToList().GetEnumerator();
    }

    public class CustomPropertyClass : CustomProperty
    {
        private readonly CustomPropertiesClass _owner;
        internal CustomPropertyClass(CustomPropertiesClass owner) { _owner = owner; }
        public string Name { get; set; }
        public object Value { get; set; }
        public object _Default => Value;
        public void Delete() => _owner.Items.Remove(this);
    }

    /// <summary>Workbook.CustomDocumentProperties (used through dynamic): Add, [name], enumerate, Delete.</summary>
    public class DocumentProperties : IEnumerable
    {
        private readonly List<DocumentProperty> _items = new List<DocumentProperty>();

        public int Count => _items.Count;

        public DocumentProperty this[object Index] => Index is string name
            ? _items.FirstOrDefault(p => p.Name == name) ?? throw new ArgumentException("Invalid procedure call or argument")
            : _items[Convert.ToInt32(Index) - 1];

        public DocumentProperty Add(string Name, bool LinkToContent, object Type = null, object Value = null, object LinkSource = null)
        {
            if (_items.Any(p => p.Name == Name)) throw new COMException("A property with this name already exists.");
            var property = new DocumentProperty(_items) { Name = Name, Type = Convert.ToInt32(Type), Value = Value };
            _items.Add(property);
            return property;
        }

        public IEnumerator GetEnumerator() => _items.ToList().GetEnumerator();
    }

    public class DocumentProperty
    {
        private readonly List<DocumentProperty> _owner;
        internal DocumentProperty(List<DocumentProperty> owner) { _owner = owner; }
        public string Name { get; set; }
        public int Type { get; set; }
        public object Value { get; set; }
        public void Delete() => _owner.Remove(this);
    }
}

/// <summary>CustomProperty.Delete() for the joined CustomProperty declaration, which lists no Delete (global so every caller sees it).</summary>
public static class ExcelCustomPropertyExtensions
{
    public static void Delete(this Microsoft.Office.Interop.Excel.CustomProperty property) => ((Microsoft.Office.Interop.Excel.CustomPropertyClass)property).Delete();
}
