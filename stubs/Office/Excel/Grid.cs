// Stand-in for Microsoft.Office.Interop.Excel (continued): the formatting, names and row/column members the
// Dorrilia.Addins.Excel grid/import code calls. Formatting is kept per cell (CellData.Styles) so it reads back.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// Unlike Excel, each format is a plain entry in a cell's style map. A range reads the entry of
    /// its top-left cell, or a fixed default when that cell has none, so mixed formatting never
    /// reads back as null. Widths and heights are kept per index on the sheet.
    /// </summary>
    public enum XlVAlign { xlVAlignBottom = -4107, xlVAlignCenter = -4108, xlVAlignTop = -4160 }
    public enum XlCalculation { xlCalculationAutomatic = -4105, xlCalculationManual = -4135, xlCalculationSemiautomatic = 2 }
    public enum XlDirection { xlDown = -4121, xlToLeft = -4159, xlToRight = -4161, xlUp = -4162 }
    public enum XlInsertFormatOrigin { xlFormatFromLeftOrAbove = 0, xlFormatFromRightOrBelow = 1 }
    public enum XlColorIndex { xlColorIndexAutomatic = -4105, xlColorIndexNone = -4142 }
    public enum XlLineStyle { xlContinuous = 1, xlDash = -4115, xlDouble = -4119, xlLineStyleNone = -4142 }

    public partial interface Range
    {
        Font Font { get; }
        Interior Interior { get; }
        Borders Borders { get; }
        dynamic IndentLevel { get; set; }
        dynamic Style { get; set; }
        dynamic VerticalAlignment { get; set; }
        dynamic ColumnWidth { get; set; }
        dynamic RowHeight { get; set; }
        dynamic Width { get; set; }
        dynamic Hidden { get; set; }
        dynamic Text { get; }
        Range EntireRow { get; }
        Range EntireColumn { get; }
        RangeResizer Resize { get; }
        dynamic Clear();
        dynamic ClearOutline();
        dynamic Delete(object Shift = null);
        dynamic Insert(object Shift = null, object CopyOrigin = null);
        /// <summary>Setting defines a workbook-level name for the range; reading gives that name's text (or null).</summary>
        dynamic Name { get; set; }
        /// <summary>Address[...]: A1 text, as AddressLocal (PowerPoint/ChartDataExcel.cs).</summary>
        RangeAddress Address { get; }
        dynamic AutoFit();
        dynamic Copy(object Destination = null);
    }

    public partial interface Worksheet
    {
        Names Names { get; }
        Range Columns { get; }
        Range Rows { get; }
        /// <summary>Raised when the sheet's cells change / when a range of it is selected.</summary>
        event DocEvents_ChangeEventHandler Change;
        event DocEvents_SelectionChangeEventHandler SelectionChange;
        /// <summary>The sheet after this one, or null for the last.</summary>
        dynamic Next { get; }
    }

    public partial interface Application
    {
        /// <summary>The active workbook's worksheets.</summary>
        Sheets Worksheets { get; }
        XlCalculation Calculation { get; set; }
        bool EnableEvents { get; set; }
        void Undo();
    }

    /// <summary>A named style attribute of a range's cells (Font.Bold, Interior.Color, ...): set on all, read from the first.</summary>
    public abstract class RangePart
    {
        internal RangeClass Owner;
        internal string Prefix;
        protected object Get(string name) => Owner.GetStyle(Prefix + name);
        protected void Set(string name, object value) => Owner.SetStyle(Prefix + name, value);
    }

    public class Font : RangePart
    {
        public dynamic Bold { get => Get("Bold") ?? false; set => Set("Bold", value); }
        public dynamic Italic { get => Get("Italic") ?? false; set => Set("Italic", value); }
        public dynamic Color { get => Get("Color") ?? 0; set => Set("Color", value); }
    }

    public class Interior : RangePart
    {
        public dynamic Color { get => Get("Color") ?? 16777215; set => Set("Color", value); }
    }

    public class BorderClass : RangePart, Border
    {
        public object LineStyle { get => Get("LineStyle") ?? XlLineStyle.xlLineStyleNone; set => Set("LineStyle", value); }
    }

    public class BordersClass : RangePart, Borders
    {
        public Border this[XlBordersIndex Index] => new BorderClass { Owner = Owner, Prefix = $"Border{Index}." };
        public object LineStyle
        {
            get => this[XlBordersIndex.xlEdgeTop].LineStyle;
            set { foreach (XlBordersIndex index in Enum.GetValues(typeof(XlBordersIndex))) this[index].LineStyle = value; }
        }
        public IEnumerator GetEnumerator() => Enum.GetValues(typeof(XlBordersIndex)).Cast<XlBordersIndex>().Select(i => this[i]).GetEnumerator();
    }

    /// <summary>A defined name of a sheet (Worksheet.Names).</summary>
    public interface Name
    {
        string Name { get; }
        Range RefersToRange { get; }
        void Delete();
    }

    public class NameClass : Name
    {
        private readonly Names _owner;
        internal NameClass(Names owner, string name, Range refersTo) { _owner = owner; Name = name; RefersToRange = refersTo; }
        public string Name { get; }
        public Range RefersToRange { get; }
        public void Delete() => _owner.Items.Remove(this);
    }

    public class Names : IEnumerable
    {
        internal readonly List<Name> Items = new List<Name>();
        public int Count => Items.Count;
        /// <summary>
        /// A name that is not defined gives null in this stub, unlike Excel, which raises an error.
        /// </summary>
        public Name Item(object Index) => Index is string name ? Items.FirstOrDefault(n => n.Name == name) : Items[Convert.ToInt32(Index) - 1];

        public Name Add(object Name = null, object RefersTo = null, object Visible = null, object MacroType = null, object ShortcutKey = null, object Category = null,
            object NameLocal = null, object RefersToLocal = null, object CategoryLocal = null, object RefersToR1C1 = null, object RefersToR1C1Local = null)
        {
            Items.RemoveAll(n => n.Name == (string)Name);
            var name = new NameClass(this, (string)Name, RefersTo as Range);
            Items.Add(name);
            return name;
        }

        public IEnumerator GetEnumerator() => Items.ToList().GetEnumerator();
    }

    public partial class RangeClass
    {
        internal object GetStyle(string name) => Sheet.GetCell(RowFirst, ColumnFirst)?.Styles.TryGetValue(name, out var value) == true ? value : null;

        internal void SetStyle(string name, object value)
        {
            foreach (var area in new[] { this }.Concat(MoreAreas))
                for (var r = area.RowFirst; r <= area.RowLast; r++)
                    for (var c = area.ColumnFirst; c <= area.ColumnLast; c++)
                        Sheet.SetCell(r, c, cell => cell.Styles[name] = value);
        }

        private T Part<T>(string prefix) where T : RangePart, new() => new T { Owner = this, Prefix = prefix };

        public Font Font => Part<Font>("Font.");
        public Interior Interior => Part<Interior>("Interior.");
        public Borders Borders => Part<BordersClass>("");
        public dynamic IndentLevel { get => GetStyle("IndentLevel") ?? 0; set => SetStyle("IndentLevel", value); }
        public dynamic Style { get => GetStyle("Style") ?? "Normal"; set => SetStyle("Style", value); }
        public dynamic VerticalAlignment { get => GetStyle("VerticalAlignment") ?? XlVAlign.xlVAlignBottom; set => SetStyle("VerticalAlignment", value); }
        public dynamic ColumnWidth { get => Sheet.GetWidth(ColumnFirst, true); set => Sheet.SetWidth(ColumnFirst, ColumnLast, true, value); }
        public dynamic RowHeight { get => Sheet.GetWidth(RowFirst, false); set => Sheet.SetWidth(RowFirst, RowLast, false, value); }
        /// <summary>
        /// Excel's Width is read-only and measured in points; here it reads and writes ColumnWidth,
        /// in character units.
        /// </summary>
        public dynamic Width { get => ColumnWidth; set => ColumnWidth = value; }
        /// <summary>
        /// This always acts on column widths, even for rows. Unhiding sets 8.43 rather than
        /// restoring the earlier width as Excel does.
        /// </summary>
        public dynamic Hidden { get => (double)ColumnWidth == 0; set => ColumnWidth = value is true ? 0.0 : 8.43; }
        /// <summary>
        /// This is the value's plain ToString, not the text Excel shows through the number format
        /// and column width.
        /// </summary>
        public dynamic Text => ((object)Value)?.ToString() ?? "";
        public Range EntireRow => new RangeClass(Sheet, RowFirst, RowLast, 1, 16384);
        public Range EntireColumn => new RangeClass(Sheet, 1, 1048576, ColumnFirst, ColumnLast);
        public RangeResizer Resize => new RangeResizer(this);
        public RangeAddress Address => new RangeAddress(this);
        /// <summary>Column widths are not measured in the stand-in.</summary>
        public dynamic AutoFit() => true;
        /// <summary>Late-bound calls are not case sensitive in Excel (ConnectionHeader calls Autofit on a dynamic).</summary>
        public dynamic Autofit() => AutoFit();

        public dynamic Name
        {
            // This gives the name's text or null; Excel gives a Name object and raises an error
            // when the range has no name.
            get => Sheet.Workbook.DefinedNames.FirstOrDefault(n => n.Value == (Sheet, RowFirst - 1, RowLast - 1, ColumnFirst - 1, ColumnLast - 1)).Key;
            set => Sheet.Workbook.DefinedNames[(string)value] = (Sheet, RowFirst - 1, RowLast - 1, ColumnFirst - 1, ColumnLast - 1);
        }

        /// <summary>Copies the cells to Destination's top-left cell; without a Destination nothing is kept (no clipboard).</summary>
        public dynamic Copy(object Destination = null)
        {
            if (!(Destination is RangeClass target)) return true;
            for (var r = RowFirst; r <= RowLast; r++)
                for (var c = ColumnFirst; c <= ColumnLast; c++)
                {
                    var cell = Sheet.GetCell(r, c)?.Clone();
                    target.Sheet.SetCell(target.RowFirst + r - RowFirst, target.ColumnFirst + c - ColumnFirst, t => { t.Value = cell?.Value; t.Formula = cell?.Formula; t.NumberFormat = cell?.NumberFormat ?? "General"; t.Styles = cell?.Styles ?? new Dictionary<string, object>(); });
                }
            target.Sheet.Changed(target);
            return true;
        }

        public dynamic Clear()
        {
            foreach (var area in new[] { this }.Concat(MoreAreas))
                for (var r = area.RowFirst; r <= area.RowLast; r++)
                    for (var c = area.ColumnFirst; c <= area.ColumnLast; c++)
                        Sheet.CellMap.Remove((r, c));
            Sheet.Changed(this);
            return true;
        }

        /// <summary>
        /// This does nothing, unlike Excel, which removes the range's outline grouping.
        /// </summary>
        public dynamic ClearOutline() => true;

        /// <summary>Deletes the cells, shifting the others up (or left for a column-shaped range, or as Shift says).</summary>
        public dynamic Delete(object Shift = null)
        {
            Sheet.Shift(this, ShiftDirection(Shift, false), false);
            return true;
        }

        /// <summary>Inserts cells here, shifting the others down (or right for a column-shaped range, or as Shift says).</summary>
        public dynamic Insert(object Shift = null, object CopyOrigin = null)
        {
            // CopyOrigin is ignored and the new cells get no formatting, where Excel by default
            // copies it from the cells above or to the left.
            Sheet.Shift(this, ShiftDirection(Shift, true), true);
            return true;
        }

        private int ShiftDirection(object shift, bool insert)
        {
            if (ColumnLast - ColumnFirst + 1 == 16384) return 3;
            if (RowLast - RowFirst + 1 == 1048576) return 4;
            if (shift is XlDirection direction) return direction == XlDirection.xlToRight || direction == XlDirection.xlToLeft ? 1 : 2;
            return RowLast - RowFirst > ColumnLast - ColumnFirst ? 1 : 2;
        }
    }

    /// <summary>Range.Resize[rows, columns] from the range's top-left cell.</summary>
    public class RangeResizer
    {
        private readonly RangeClass _range;
        internal RangeResizer(RangeClass range) { _range = range; }
        public Range this[object RowSize, object ColumnSize = null] => new RangeClass(_range.Sheet, _range.RowFirst, _range.RowFirst + Convert.ToInt32(RowSize ?? _range.RowLast - _range.RowFirst + 1) - 1,
            _range.ColumnFirst, _range.ColumnFirst + Convert.ToInt32(ColumnSize ?? _range.ColumnLast - _range.ColumnFirst + 1) - 1);
    }

    public partial class WorksheetClass
    {
        private readonly Dictionary<(bool Column, int Index), double> _sizes = new Dictionary<(bool, int), double>();
        internal double GetWidth(int index, bool column) => _sizes.TryGetValue((column, index), out var size) ? size : column ? 8.43 : 15;
        internal void SetWidth(int first, int last, bool column, object size) { for (var i = first; i <= last; i++) _sizes[(column, i)] = Convert.ToDouble(size); }
        public Names Names { get; } = new Names();
        public Range Columns => ((RangeClass)Cells).Columns;
        public Range Rows => ((RangeClass)Cells).Rows;
        public event DocEvents_ChangeEventHandler Change;
        public event DocEvents_SelectionChangeEventHandler SelectionChange;
        internal void OnChange(Range target) => Change?.Invoke(target);
        internal void OnSelectionChange(Range target) => SelectionChange?.Invoke(target);
        public dynamic Next => Index < _workbook.SheetList.Count ? _workbook.SheetList[Index] : null;
    }

    public partial class ApplicationClass
    {
        public XlCalculation Calculation { get; set; } = XlCalculation.xlCalculationAutomatic;
        /// <summary>
        /// This is only stored: Change, SheetChange and the other events still fire when it is
        /// false, unlike Excel.
        /// </summary>
        public bool EnableEvents { get; set; } = true;
        public Sheets Worksheets => ActiveWorkbook?.Worksheets;
        /// <summary>Nothing is recorded for undo in the stand-in.</summary>
        public void Undo() { }
    }
}
