using System;
using Dorrilia.Integrations.Common.Settings.Interfaces;

namespace Dorrilia.Integrations.Common.Settings.Models.Legacy
{
    /// <summary>
    /// Older-format workbook options that still satisfy IWorkbookSettings, so they can be read
    /// through the current interface.
    /// </summary>
    [System.Obsolete("Do not use apart from in serializer")]
    public class WorkbookSettings_Legacy : IWorkbookSettings
    {
        public bool PreserveExcelFormulas { get; set; }

        public bool PreserveExcelFormatting { get; set; }

        public bool ApplyDorriliaStyling { get; set; }

        public bool DisplayConnectionDetails { get; set; }

        public bool InsertNewMembersOnRefresh { get; set; }
    }
}
