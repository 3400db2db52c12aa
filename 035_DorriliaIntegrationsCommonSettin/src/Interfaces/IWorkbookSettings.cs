namespace Dorrilia.Integrations.Common.Settings.Interfaces
{
    /// <summary>
    /// Information about current workbook preservation settings.
    /// </summary>
    public interface IWorkbookSettings
    {
        /// <summary>
        /// The legacy reader keeps each flag's prior default when its attribute is missing.
        /// </summary>
        bool PreserveExcelFormulas { get; }
        bool PreserveExcelFormatting { get; }
        bool ApplyDorriliaStyling { get; }
        bool DisplayConnectionDetails { get; }
        bool InsertNewMembersOnRefresh { get; }
    }
}
