/*
 * Describes a worksheet with a fixed Id; its name, owning workbook name and protection flag can
 * change later.
 */
using Dorrilia.Spreadsheet.Interfaces;

namespace Dorrilia.Spreadsheet.Excel.Models
{
    public class WorksheetProxy : IWorksheetProxy
    {
        internal WorksheetProxy(long id, string name, string workbookName, bool isContentsProtected)
        {
            Id = id;
            Name = name;
            WorkbookName = workbookName;
            IsContentsProtected = isContentsProtected;
        }

        public string Name { get; set; }
        /// <summary>
        /// WorkbookProxy groups worksheets by comparing this value with its own Name.
        /// </summary>
        public string WorkbookName { get; set; }
        public long Id { get; }
        public bool IsContentsProtected { get; set; }
    }
}
