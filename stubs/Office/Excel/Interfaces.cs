// Stand-in for Microsoft.Office.Interop.Excel: the interfaces, delegates and enums the add-ins use
// (object results are dynamic, as with embedded interop types). In-memory classes are in InMemory.cs.
using System;
using System.Collections;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>See Microsoft.Office.Core.TypeIdentifierAttribute: keeps the joined declarations usable.</summary>
    [AttributeUsage(AttributeTargets.All)]
    internal sealed class TypeIdentifierAttribute : Attribute
    {
        /// <summary>
        /// Both constructors discard their arguments, so this attribute holds no scope or
        /// identifier, unlike System.Runtime.InteropServices.TypeIdentifierAttribute, which keeps
        /// them in its Scope and Identifier properties.
        /// </summary>
        public TypeIdentifierAttribute() { }
        public TypeIdentifierAttribute(string scope, string identifier) { }
    }

    public delegate void AppEvents_SheetChangeEventHandler(object Sh, Range Target);
    public delegate void AppEvents_SheetDeactivateEventHandler(object Sh);
    public delegate void AppEvents_SheetBeforeDeleteEventHandler(object Sh);
    public delegate void AppEvents_WorkbookOpenEventHandler(Workbook Wb);
    public delegate void AppEvents_WorkbookDeactivateEventHandler(Workbook Wb);
    public delegate void AppEvents_WorkbookBeforeCloseEventHandler(Workbook Wb, ref bool Cancel);
    public delegate void AppEvents_WorkbookBeforeSaveEventHandler(Workbook Wb, bool SaveAsUI, ref bool Cancel);
    public delegate void AppEvents_WorkbookAfterSaveEventHandler(Workbook Wb, bool Success);
    public delegate void AppEvents_WorkbookNewSheetEventHandler(Workbook Wb, object Sh);
    public delegate void AppEvents_WindowActivateEventHandler(Workbook Wb, Window Wn);

    public enum XlSheetVisibility { xlSheetVisible = -1, xlSheetHidden = 0, xlSheetVeryHidden = 2 }

    public enum XlBordersIndex { xlDiagonalDown = 5, xlDiagonalUp, xlEdgeLeft, xlEdgeTop, xlEdgeBottom, xlEdgeRight, xlInsideVertical, xlInsideHorizontal }

    /// <summary>
    /// Excel's enum also has members from 8 on, such as xlFilterCellColor, which this stub omits.
    /// </summary>
    public enum XlAutoFilterOperator { xlAnd = 1, xlOr = 2, xlTop10Items = 3, xlBottom10Items = 4, xlTop10Percent = 5, xlBottom10Percent = 6, xlFilterValues = 7 }

    public partial interface Application
    {
        event AppEvents_SheetChangeEventHandler SheetChange;
        event AppEvents_SheetActivateEventHandler SheetActivate;
        event AppEvents_SheetDeactivateEventHandler SheetDeactivate;
        event AppEvents_SheetBeforeDeleteEventHandler SheetBeforeDelete;
        event AppEvents_WorkbookOpenEventHandler WorkbookOpen;
        event AppEvents_WorkbookActivateEventHandler WorkbookActivate;
        event AppEvents_WorkbookDeactivateEventHandler WorkbookDeactivate;
        event AppEvents_WorkbookBeforeCloseEventHandler WorkbookBeforeClose;
        event AppEvents_WorkbookBeforeSaveEventHandler WorkbookBeforeSave;
        event AppEvents_WorkbookAfterSaveEventHandler WorkbookAfterSave;
        event AppEvents_WorkbookNewSheetEventHandler WorkbookNewSheet;
        event AppEvents_WindowActivateEventHandler WindowActivate;

        Workbooks Workbooks { get; }
        Workbook ActiveWorkbook { get; }
        dynamic ActiveSheet { get; }
        Window ActiveWindow { get; }
        Range ActiveCell { get; }
        Windows Windows { get; }
        ProtectedViewWindows ProtectedViewWindows { get; }
        AddIns AddIns { get; }
        Microsoft.Office.Core.COMAddIns COMAddIns { get; }
        Microsoft.Office.Core.LanguageSettingsClass LanguageSettings { get; }
        bool DisplayAlerts { get; set; }
        bool Interactive { get; set; }
        bool ScreenUpdating { get; set; }
        bool Ready { get; }
        int Hwnd { get; }
        string Path { get; }
        string Version { get; }
        string DecimalSeparator { get; set; }
        string ThousandsSeparator { get; set; }
        /// <summary>
        /// Only InitialFilename and FileFilter are declared, whereas Excel's method also takes
        /// FilterIndex, Title and ButtonText.
        /// </summary>
        dynamic GetSaveAsFilename(object InitialFilename = null, object FileFilter = null);
        Microsoft.Office.Core.FileDialog get_FileDialog(Microsoft.Office.Core.MsoFileDialogType fileDialogType);
        void Quit();
    }

    public interface Workbooks : IEnumerable
    {
        int Count { get; }
        Workbook this[object Index] { get; }
        Workbook Add(object Template = null);
        /// <summary>
        /// Only Filename is declared, whereas Excel's Workbooks.Open also takes optional arguments
        /// such as UpdateLinks, ReadOnly and Password.
        /// </summary>
        Workbook Open(string Filename);
    }

    public interface Workbook
    {
        string Name { get; }
        string FullName { get; }
        bool Saved { get; set; }
        bool ReadOnly { get; }
        bool ProtectStructure { get; }
        dynamic ActiveSheet { get; }
        Sheets Sheets { get; }
        Sheets Worksheets { get; }
        Windows Windows { get; }
        Application Application { get; }
        dynamic CustomDocumentProperties { get; }
        void Activate();
        void Close(object SaveChanges = null, object Filename = null, object RouteWorkbook = null);
        /// <summary>
        /// Only Filename is declared, whereas Excel's SaveAs also takes FileFormat, Password and
        /// further optional arguments.
        /// </summary>
        void SaveAs(object Filename = null);
    }

    public interface Sheets : IEnumerable
    {
        int Count { get; }
        dynamic this[object Index] { get; }
        dynamic Add(object Before = null, object After = null, object Count = null, object Type = null);
    }

    public partial interface Worksheet
    {
        string Name { get; set; }
        int Index { get; }
        dynamic Parent { get; }
        Application Application { get; }
        XlSheetVisibility Visible { get; set; }
        bool ProtectContents { get; }
        Tab Tab { get; }
        Range Cells { get; }
        RangeIndexer Range { get; }
        Range UsedRange { get; }
        CustomProperties CustomProperties { get; }
        AutoFilter AutoFilter { get; }
        void Activate();
        void Copy(object Before = null, object After = null);
        void Delete();
    }

    public partial interface Range : IEnumerable
    {
        dynamic this[object RowIndex, object ColumnIndex = null] { get; }
        dynamic Value { get; set; }
        dynamic Value2 { get; set; }
        dynamic Formula { get; set; }
        dynamic FormulaLocal { get; set; }
        dynamic NumberFormat { get; set; }
        int Row { get; }
        int Column { get; }
        int Count { get; }
        Range Rows { get; }
        Range Columns { get; }
        Range Cells { get; }
        Areas Areas { get; }
        Range Dependents { get; }
        Worksheet Worksheet { get; }
        dynamic Parent { get; }
        dynamic Select();
    }

    public interface Areas : IEnumerable
    {
        int Count { get; }
        Range this[int Index] { get; }
    }

    public interface Window
    {
        dynamic Caption { get; set; }
        int Hwnd { get; }
        void Activate();
    }

    public interface Windows : IEnumerable
    {
        int Count { get; }
        Window this[object Index] { get; }
    }
}
