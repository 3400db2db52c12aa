using System.ComponentModel;
using Dorrilia.Plugins.Data.Models;

namespace Dorrilia.Plugins.Excel.GUI
{
    /// <summary>
    /// Values are single bits so checks can be combined; DorriliaCheck2 continues the sequence at
    /// 0x20 so bits from both enums never collide.
    /// </summary>
    public enum DorriliaCheck
    {
        UserIsLoggedIn = 0x01,
        WorksheetIsEmpty = 0x02,
        HasConnection = 0x04,
        HasSheet = 0x08,
        ConnectionAndSheetPaired = 0x10,
        // Names used by newer callers: same checks as HasConnection / ConnectionAndSheetPaired.
        ActiveConnection = HasConnection,
        ConnectionMatchesSelectedSheet = ConnectionAndSheetPaired,
        // Refresh allowed even when the sheet has errors: CanUserContinue checks nothing for it.
        RefreshWithErrors = 0x80,
        // Refused while the connection still needs a refresh (pivot and filter).
        ViewHasUnrefreshedChanges = 0x100
    }

    /// <summary>
    /// Starts at 0x20, the next bit after ConnectionAndSheetPaired; a new value here or in
    /// DorriliaCheck must take an unused bit.
    /// </summary>
    public enum DorriliaCheck2
    {
        UserHasPermission = 0x20,
        DimensionMemberLimit = 0x40,
        // The module permissions the sync needs: checked as UserHasPermission (workspace access provider).
        Model_Credentials_GET_Files_GET_File_POST_Files_POST_File_Clusters_POST_Units_POST_Import_POST_Execute_GET_Execute_Task_GET_Module_Metadata_GET_PageView_GET_PageView_Task = UserHasPermission,
    }

    public enum DorriliaDlgResult
    {
        /// <summary>
        /// Zero means no choice was made, for example when a dialog closes without a button.
        /// </summary>
        None = 0,
        OK,
        Cancel,
        Abort,
        Retry,
        Ignore,
        Yes,
        No,
        Continue
    }

    /// <summary>
    /// Starts at 1, so a default value of 0 matches no step.
    /// </summary>
    public enum ConnectionWizardSteps
    {
        /// <summary>
        /// The Description text is what the wizard shows, so changing it changes the UI label and
        /// not the step.
        /// </summary>
        [Description("Connection")]
        Connection = 1,
        [Description("Pivot & Filter")]
        Pivot,
        [Description("View")]
        ViewPreview,
        [Description("Remapping")]
        Remapping
    }

    public static class Constants
    {
        public const string LineItemDimensionName = "LINEITEM";
        public const string PageSelectorToolbarName = "PageSelectorToolbar";
        public const string PageSelectorToolbarTitle = "Dorrilia";
        /// <summary>
        /// These names are keys for data stored in the workbook and sheets, and changing one makes
        /// data saved under the old name unreadable.
        /// </summary>
        public const string DorriliaSheetProperty = "Dorrilia";
        public const string DorriliaLardProperty = "LastRetrievedData";
        public const string DorriliaWorkbookProperty = "DorriliaSettings";
        public const string DorriliaConnectionGroupsProperty = "DorriliaConnectionGroups";
        public const string SheetMetaDataProperty = "SheetMetaData";
        public const string StoreName = "Dorrilia_Store";
        /// <summary>
        /// Format string; the {0} placeholder takes an identifier, so a value of 3 gives
        /// "DorriliaRowHeader_3".
        /// </summary>
        public const string RowRangeName = "DorriliaRowHeader_{0}";
        public const string ColumnRangeName = "DorriliaColHeader_{0}";
        public const string DorriliaSheetPersistedData = "DorriliaPersistedData";
    }

    public enum CredentialType
    {
        /// <summary>
        /// The credentials are passed as plain text. Only used for local storage as it is not encrypted.
        /// </summary>
        Generic = 1,
        /// <summary>
        /// The credentials are passed in encrypted form. Can only be used for domain credentials.
        /// </summary>
        DomainPassword = 2,
        /// <summary>
        /// The credentials are passed as a certificate. Only used for domains.
        /// </summary>
        DomainCertificate = 3,
        /// <summary>
        /// The credentials are passed as plain text. Only used for domains.
        /// </summary>
        DomainVisiblePassword = 4,
        /// <summary>
        /// The credentials are passed as a certificate. Not used for domains.
        /// </summary>
        GenericCertificate = 5,
        /// <summary>
        /// The credentials are passed in an extended form (base64 encoded blob)
        /// </summary>
        DomainExtended = 6,
        /// <summary>
        /// Maximum sits one past the last defined type and serves as an upper bound, not a
        /// credential kind.
        /// </summary>
        Maximum = 7,
        MaximumEx = 1007  // Allow for expansion.
    }

    public delegate void IsSelectedChangedEventHandler (object sender);
    
    public enum MessageBoxButton
    {
        OK,
        Cancel,
        OKCancel,
        OKContinue,
        YesNoCancel,
        YesNo
    }

    public delegate void PageSelectorChangedEvent(object sender, long dimensionId, IDimensionMetaData member);

    public enum PivotAndFilterSteps
    {
        [Description("Pivot & Filter")]
        Pivot = 1
    }

    /// <summary>
    /// The handler can set canChange to false through the ref parameter to reject the selection
    /// change.
    /// </summary>
    public delegate void PreviewSelectionChangedEvent(object sender, bool newState, ref bool canChange);

    public enum ProgressType
    {
        Create,
        Pivot,
        PivotRefresh,
        Refresh,
        Read,
        Writeback,
        GroupSync,
    }

    public delegate void SelectionChangedEvent(object sender, bool newSelectionState);

    public delegate void SelectionChangedEventHandler(object sender);

    public delegate void TaskpaneVisiblityChangedEvent(bool isVisible);
}
