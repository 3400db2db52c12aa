using Dorrilia.Integrations.Common.Settings.Interfaces;

namespace Dorrilia.Integrations.Common.Settings.Models
{
    /// <summary>
    /// Workbook option flags; every flag defaults to false when unset.
    /// </summary>
    internal class WorkbookSettings : IWorkbookSettings
    {
        public bool PreserveExcelFormulas { get; set; }
        public bool PreserveExcelFormatting { get; set; }
        public bool ApplyDorriliaStyling { get; set; }
        public bool DisplayConnectionDetails { get; set; }
        public bool InsertNewMembersOnRefresh { get; set; }
    }
}
