/*
 * Immutable holder for an Excel window handle, set once through the internal constructor.
 */
using Dorrilia.Spreadsheet.Interfaces;

namespace Dorrilia.Spreadsheet.Excel.Models
{
    internal class ExcelWindowProxy : IExcelWindowProxy
    {
        internal ExcelWindowProxy(int windowHandle)
        {
            WindowHandle = windowHandle;
        }

        public int WindowHandle { get; }
    }
}
