/*
 * A flat set of boolean workbook options covering refresh, grouping, sorting and formatting, held
 * as ApplicationSettings.WorkbookSettings. SaveDefaultWorkbookSettings replaces the whole object
 * at once, so the object passed in must carry the intended value of every flag, not just the
 * changed ones. Each flag defaults to false here.
 */
using Dorrilia.Integrations.Common.Settings.Interfaces;

namespace Dorrilia.Integrations.Common.Settings.Models
{
    internal class WorkbookSettings : IWorkbookSettings
    {
        public bool PreserveExcelFormulas { get; set; }
        public bool PreserveExcelFormatting { get; set; }
        public bool ApplyDorriliaStyling { get; set; }
        public bool DisplayConnectionDetails { get; set; }
        public bool InsertNewMembersOnRefresh { get; set; }
        public bool UseDefaultModuleFilterSwitches { get; set; }
        public bool GroupByCode { get; set; }
        public bool GroupByListName { get; set; }
        public bool GroupByModuleName { get; set; }
        public bool GroupByDimensionName { get; set; }
        public bool SuppressZeroes { get; set; }
        public bool IgnoreDimensionOrder { get; set; }
        public bool AscendingOrder { get; set; }
        public bool EnableColorCoding { get; set; }
        public bool IdAndNameSelected { get; set; }
        public bool TreatBlankSortCellsAsZero { get; set; }
        public bool PushChangesToDorrilia { get; set; }
        public bool ClearCellBackground { get; set; }
        public bool ValidateDisabledCells { get; set; }
        public bool UseKeyColumnDataFormat { get; set; }
        public bool AggregateDuplicates { get; set; }
    }
}
