namespace Dorrilia.Spreadsheet.Excel.ExcelDna
{
    /// <summary>
    /// The Excel application events this connection relays (see the VSTO event listeners).
    /// </summary>
    public partial class ExcelConnection
    {
        private void AttachVstoEvents()
        {
            Application.SheetBeforeDelete += _application_SheetBeforeDelete;
            Application.SheetDeactivate += _application_SheetDeactivate;
            Application.SheetActivate += _application_SheetActivate;
            Application.SheetChange += _application_SheetChange;
            Application.WindowActivate += _application_WindowActivate;
            Application.WorkbookBeforeClose += _application_WorkbookBeforeClose;
            Application.WorkbookOpen += _application_WorkbookOpen;
            Application.WorkbookActivate += _application_WorkbookActivate;
            Application.WorkbookDeactivate += _application_WorkbookDeactivate;
            Application.WorkbookBeforeSave += _application_WorkbookBeforeSave;
        }

        /// <summary>
        /// The name of the sheet an event was raised for (a worksheet, or a chart sheet through
        /// late binding); empty when there is none.
        /// </summary>
        private static string GetName(object sheet)
        {
            if (sheet is Microsoft.Office.Interop.Excel.Worksheet worksheet)
            {
                return worksheet.Name;
            }

            return sheet == null ? string.Empty : (string)((dynamic)sheet).Name;
        }
    }
}
