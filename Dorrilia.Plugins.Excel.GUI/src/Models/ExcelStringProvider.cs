/*
 * Fixed English text for the Excel add-in's dialogs, prompts and status messages, covering
 * workbook conversion, update and deprecation notices, cell limits, workbook copies and a login
 * change. Every member is an expression-bodied property returning a constant literal, so each read
 * yields the same text. Strings shared with other integrations come from the SharedStringProvider
 * base class, and the whole set is exposed through IExcelStringProvider.
 */
using Dorrilia.Integrations.Common.UI.Models;
using Dorrilia.Plugins.Excel.GUI.Interfaces;

namespace Dorrilia.Plugins.Excel.GUI.Models
{
    public class ExcelStringProvider : SharedStringProvider, IExcelStringProvider
    {
        /// <summary>
        /// Same text as ConnectionMigrationSucceededTitle, so the conversion prompt and its success
        /// dialog share one title.
        /// </summary>
        public string ConnectionMigrationTitle => "Workbook Conversion";

        public string WorkbookProtected =>
            "The structure of this workbook is protected. Please remove protection before continuing.";

        public string WorksheetProtected =>
            "The structure of the worksheet is protected. Please remove protection before continuing.";

        public string ContainsLegacyConnection => "Your workbook is from an older version Excel Add-in that cannot be upgraded";

        public string ConnectionMigrationPromptForUpgrade =>
            "To be compatible with this version of the Excel Add-in, your workbook requires a conversion.";

        /// <summary>
        /// The trailing space is part of the returned text, so anything appended directly after it
        /// stays separated.
        /// </summary>
        public string ConnectionMigrationPromptForBackup =>
            "Check the box below to keep a copy of your current workbook.This is your back up file. ";

        public string ConnectionMigrationPromptClickOk => "Click OK to convert.";

        public string GettingConnectionVersion => "Getting connection version";

        public string VersionDetected => "version detected";

        public string ConnectionMigrationBackupCheckboxText => "Keep a copy of the current workbook";
        public string ConnectionMigrationErrorTitle => "Workbook Conversion Failed";

        public string ErrorGettingConnectionVersion => "There was an unknown error getting the connection version";

        public string ConnectionMigrationBackupPrefix => "Your copy";

        public string ConnectionMigrationSucceededTitle => "Workbook Conversion";

        public string ConnectionMigrationSucceededWithBackupDescription =>
            "A copy of your workbook has been saved and the conversion is complete";

        public string ConnectionMigrationSucceededNoBackupDescription => "The conversion is complete";

        public string ConnectionMigrationErrorDescription => "Try again or contact your helpdesk";

        public string WorkbookMigrationCompletedSuccessfully =>
            "Your workbook is compatible with this version of the Add-In";

        public string ConnectionMigrationInProgress => "Conversion in progress...";

        public string UpdateAvailableDeprecationTitle => "Dorrilia Add-in Not Supported";

        /// <summary>
        /// Ends with a space, so text concatenated directly after it stays separated by one space.
        /// </summary>
        public string UpdateAvailableDeprecationDescription => "Your Add-in version is no longer supported. ";

        /// <summary>
        /// Ends with a space so that a value appended after "in" does not run into the word.
        /// </summary>
        public string UpdateAvailableDeprecationDeprecateIn => "This version will deprecate in ";

        public string UpdateAvailableTitle => "Dorrilia Add-in Update Available";
        public string NoUpdateTitle => "Your Excel Add-in is up to date.";

        public string NoUpdateDescription => "";

        /// <summary>
        /// Ends with a space so that LatestVersionInfoHyperLinkText can follow it directly.
        /// </summary>
        public string UpdateAvailableDescription => "There are some new features and fixes. See advantages in ";

        public string LatestVersionInfoHyperLinkText => "What's New in Excel Add-in";

        public string LatestVersionInfoHyperLinkSuffix => "to learn more.";

        public string UpdateAvailableUpdateOnCloseDescription => "The upgrade will begin when you close Excel.";

        public string UpdateAvailableSeeAdvantagesDescription => ". Update your Add-in. See advantages in ";

        public string BackupRestoreFailedError => "Failed to restore workbook from the back up file";

        /// <summary>
        /// Composite format string: pass the cell count as argument 0. The n0 specifier adds group
        /// separators and drops decimals, so 1000000 becomes "1,000,000" under an en-US culture.
        /// </summary>
        public string WritableCellLimitWarning =>
            "You will not be able to write more than {0:n0} cells to Dorrilia.";

        /// <summary>
        /// Uses {0} twice, so one argument fills both places; a limit of 500000 yields "...above
        /// 500,000 cells... over 500,000 cells." The leading underscore is needed because an
        /// identifier cannot start with a digit.
        /// </summary>
        public string _32BitCellLimitWarning =>
            "You are running Excel 32-bit. You may experience performance limitations above {0:n0} cells. Excel 64-bit has improved performance with over {0:n0} cells.";

        /// <summary>
        /// Same single-argument format as WritableCellLimitWarning.
        /// </summary>
        public string CellLimitExceededError => "You cannot create a connection with more than {0:n0} cells.";

        public string WorkbookCopyTitle => "Workbook Copy";

        public string WorkbookCopyCheckBoxText => "Copy Workbook";

        public string WorkbookCopySucceededTitle => "Workbook Copy";

        public string WorkbookCopyErrorTitle => "Workbook Copy Failed";

        public string WorkbookCopySucceededDescription => "A copy of your workbook has been saved";

        public string WorkbookCopyErrorDescription => "A Copy of your workbook has failed";

        public string Continue => "Continue";

        /// <summary>
        /// The "Finish" in this message and the Finish and Try Again named in
        /// CellLimitBackupFailedMessage match the button texts defined alongside.
        /// </summary>
        public string CellLimitBackupContinueMessage =>
            "You can now create your connection by clicking Finish.";

        public string StartingBackup => "Starting backup...";

        public string Finish => "Finish";

        public string TryAgain => "Try Again";

        public string CellLimitBackupFailedMessage =>
            "You can either Finish with the connection creation. Alternatively Try Again to create a copy";

        /// <summary>
        /// Paired by name with _32BitCellLimitWarning; unlike that string it has no format
        /// placeholder.
        /// </summary>
        public string _32BitCellLimitWarningTitle => "Excel 32-bit Detected";

        public string FrontDoorDeprecatedTitle => "The way you log in is changing";

        public string FrontDoorDeprecatedMessage =>
            "The next time you open Excel you'll notice a small design change to the login page.  Enter your log in credentials as normal.";
    }
}
