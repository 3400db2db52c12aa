/*
 * Read-only boolean preferences for a workbook. They cover keeping Excel formulas and formatting,
 * applying styling, showing connection details and inserting new members on refresh. Further flags
 * control grouping, ordering, zero suppression, color coding, cell validation, pushing changes and
 * aggregating duplicates. The interface only exposes values; nothing here can change them.
 */
namespace Dorrilia.Integrations.Common.Settings.Interfaces
{
    /// <summary>
    /// Information about current workbook preservation settings.
    /// </summary>
    public interface IWorkbookSettings
    {
        bool PreserveExcelFormulas { get; }
        bool PreserveExcelFormatting { get; }
        bool ApplyDorriliaStyling { get; }
        bool DisplayConnectionDetails { get; }
        bool InsertNewMembersOnRefresh { get; }

        /// <summary>
        /// The pivot dialog's layout switches (AppController.PivotAndFilterAsync); off unless saved on.
        /// </summary>
        bool UseDefaultModuleFilterSwitches { get; }
        /// <summary>
        /// These four flags choose grouping by code, list name, module name or dimension name.
        /// </summary>
        bool GroupByCode { get; }
        bool GroupByListName { get; }
        bool GroupByModuleName { get; }
        bool GroupByDimensionName { get; }
        bool SuppressZeroes { get; }
        bool IgnoreDimensionOrder { get; }
        bool AscendingOrder { get; }
        bool EnableColorCoding { get; }
        bool IdAndNameSelected { get; }
        bool TreatBlankSortCellsAsZero { get; }
        bool PushChangesToDorrilia { get; }
        bool ClearCellBackground { get; }
        bool ValidateDisabledCells { get; }
        bool UseKeyColumnDataFormat { get; }
        bool AggregateDuplicates { get; }
    }
}
