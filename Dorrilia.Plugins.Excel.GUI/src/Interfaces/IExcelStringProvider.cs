/*
 * Extends the shared string provider with Excel texts grouped by flow: connection migration,
 * update prompts, backup and restore, cell-limit warnings, workbook copy and front-door
 * deprecation. Every member is a read-only string, so callers only read text and never set it.
 */
using Dorrilia.Integrations.Common.UI.Interfaces;

namespace Dorrilia.Plugins.Excel.GUI.Interfaces
{
    public interface IExcelStringProvider : ISharedStringProvider
    {
        /// <summary>
        /// Titles and warnings for migrating legacy connections and for protected workbooks or
        /// worksheets.
        /// </summary>
        string ConnectionMigrationTitle { get; }
        string WorkbookProtected { get; }
        string WorksheetProtected { get; }
        string ContainsLegacyConnection { get; }
        string LatestVersionInfoHyperLinkText { get; }
        string LatestVersionInfoHyperLinkSuffix { get; }

        /// <summary>
        /// Migration dialog strings, from the upgrade and backup prompts through version detection
        /// to the success and error outcomes.
        /// </summary>
        string ConnectionMigrationPromptForUpgrade { get; }
        string ConnectionMigrationPromptForBackup { get; }
        string ConnectionMigrationPromptClickOk { get; }
        string GettingConnectionVersion { get; }
        string VersionDetected { get; }
        string ConnectionMigrationBackupCheckboxText { get; }
        string ConnectionMigrationErrorTitle { get; }
        string ErrorGettingConnectionVersion { get; }
        string ConnectionMigrationBackupPrefix { get; }
        string ConnectionMigrationSucceededTitle { get; }
        string ConnectionMigrationSucceededWithBackupDescription { get; }
        string ConnectionMigrationSucceededNoBackupDescription { get; }
        string ConnectionMigrationErrorDescription { get; }
        string WorkbookMigrationCompletedSuccessfully { get; }
        string ConnectionMigrationInProgress { get; }
        /// <summary>
        /// Update prompts: no update, update available, and the deprecation variants.
        /// </summary>
        string NoUpdateTitle { get; }
        string NoUpdateDescription { get; }
        string UpdateAvailableDeprecationTitle { get; }
        string UpdateAvailableDeprecationDescription { get; }
        string UpdateAvailableDeprecationDeprecateIn { get; }
        string UpdateAvailableTitle { get; }
        string UpdateAvailableDescription { get; }
        string UpdateAvailableUpdateOnCloseDescription { get; }
        string UpdateAvailableSeeAdvantagesDescription { get; }
        string BackupRestoreFailedError { get; }
        /// <summary>
        /// Cell-limit texts; names that would start with a digit take a leading underscore, since
        /// C# identifiers cannot begin with a digit.
        /// </summary>
        string WritableCellLimitWarning { get; }
        string _32BitCellLimitWarning { get; }
        string CellLimitExceededError { get; }
        /// <summary>
        /// Workbook copy dialog strings, followed by button and status texts and the cell-limit
        /// backup messages.
        /// </summary>
        string WorkbookCopyTitle { get; }
        string WorkbookCopyCheckBoxText { get; }
        string WorkbookCopySucceededTitle { get; }
        string WorkbookCopyErrorTitle { get; }
        string WorkbookCopySucceededDescription { get; }
        string WorkbookCopyErrorDescription { get; }
        string Continue { get; }
        string CellLimitBackupContinueMessage { get; }
        string StartingBackup { get; }
        string Finish { get; }
        string TryAgain { get; }
        string CellLimitBackupFailedMessage { get; }
        string _32BitCellLimitWarningTitle { get; }
        string FrontDoorDeprecatedTitle{ get; }
        string FrontDoorDeprecatedMessage{ get; }
    }
}
