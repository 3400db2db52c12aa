namespace Dorrilia.Plugins.Excel.GUI
{
    using Dorrilia.Plugins.Excel.GUI.Modules;
    using Dorrilia.Plugins.Logging.LoggingProxy.Interfaces;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Reflection;
    using System.Resources;
    using System.Runtime.CompilerServices;

    [ExcludeFromCodeCoverage]
    public static class UIStrings
    {
        // ResourceManagers are thread safe, so a static member suffices.
        private static ResourceManager _resManager = null;
        private static ILoggingProxy _log = new LoggingFactory<AppController>().Create();

        static UIStrings()
        {
            var asm = Assembly.GetExecutingAssembly();
            _resManager = new ResourceManager($@"{typeof(UIStrings).Namespace}.GUIStringsRes", asm);
        }

        private static string GetString([CallerMemberName] string stringName = null)
        {
            try
            {
                var s = _resManager.GetString(stringName);
                return string.IsNullOrEmpty(s) ? stringName : s;
            }
            catch (CultureNotFoundException e)
            {
                _log.Error($@"{nameof(UIStrings)}.{nameof(GetString)}():CultureNotFoundException", e);
                return stringName;
            }
        }

        #region Common
        public static string General_DefaultViewName => GetString();
        public static string General_Page => GetString();
        public static string General_Row => GetString();
        public static string General_Column => GetString();
        #endregion

        #region Ribbon region

        public static string Ribbon_TabName => GetString();
        public static string Ribbon_TabNameDebug => GetString();

        public static string Ribbon_UserGrpName => GetString();
        public static string Ribbon_LoginBtn => GetString();
        public static string Ribbon_LogoutBtn => GetString();

        public static string Ribbon_ConnectionGrpName => GetString();
        public static string Ribbon_CreateConnection => GetString();
        public static string Ribbon_CreateConnection2 => GetString();
        public static string Ribbon_CreateWritableConnection => GetString();
        public static string Ribbon_CloneConnection => GetString();
        public static string Ribbon_PivotAndFilter => GetString();
        public static string Ribbon_Preview => GetString();

        public static string Ribbon_SyncGrpName => GetString();
        public static string Ribbon_RefreshBtn => GetString();
        public static string Ribbon_RefreshSheetBtn => GetString();
        public static string Ribbon_RefreshAllBtn => GetString();
        public static string Ribbon_SendAndRefresh => GetString();
        public static string Ribbon_ShowChanges => GetString();
        public static string Ribbon_HideChanges => GetString();
        public static string Ribbon_SendAndRefresh_ToolTip => GetString();
        public static string Ribbon_ShowChanges_ToolTip => GetString();
        public static string Ribbon_HideChanges_ToolTip => GetString();

        public static string Ribbon_SettingsGrpName => GetString();
        public static string Ribbon_KeepFormating => GetString();
        public static string Ribbon_KeepFormulas => GetString();
        public static string Ribbon_InsertNewMembersOnRefresh => GetString();
        public static string Ribbon_ShowToolbar => GetString();
        public static string Ribbon_HideToolbar => GetString();

        public static string Ribbon_MoreGrpName => GetString();
        public static string Ribbon_Help => GetString();
        public static string Ribbon_Obsaza => GetString();
        public static string Ribbon_OnlineUserGuide => GetString();
        public static string Ribbon_About => GetString();
        public static string Ribbon_EmailSupport => GetString();
        public static string Ribbon_Test => GetString();
        public static string Ribbon_ExportConnections => GetString();
        public static string Ribbon_ExportSettings => GetString();
        public static string Ribbon_Trace => GetString();
        public static string Ribbon_TimeShift => GetString();
        public static string Ribbon_Settings => GetString();

        public static string Ribbon_Updates => GetString();

        public static string Ribbon_UpdatesDisabled_ToolTip => GetString();
        public static string Ribbon_LoginBtn_ToolTip => GetString();
        public static string Ribbon_LogoutBtn_ToolTip => GetString();
        public static string Ribbon_CreateConnection_ToolTip => GetString();
        public static string Ribbon_CloneConnection_ToolTip => GetString();
        public static string Ribbon_PivotAndFilter_ToolTip => GetString();
        public static string Ribbon_Preview_ToolTip => GetString();
        public static string Ribbon_RefreshBtn_ToolTip => GetString();
        public static string Ribbon_RefreshSheetBtn_ToolTip => GetString();
        public static string Ribbon_RefreshAllBtn_ToolTip => GetString();
        public static string Ribbon_KeepFormating_ToolTip => GetString();
        public static string Ribbon_KeepFormulas_ToolTip => GetString();
        public static string Ribbon_InsertNewMembersOnRefresh_ToolTip => GetString();
        public static string Ribbon_ShowHideToolbar_ToolTip => GetString();
        public static string Ribbon_Help_ToolTip => GetString();
        public static string Ribbon_OnlineUserGuide_ToolTip => GetString();
        public static string Ribbon_EmailSupport_ToolTip => GetString();
        public static string Ribbon_DorriliaExtensionsInfo => GetString();
        public static string Ribbon_ExtensionsTraining => GetString();
        public static string Ribbon_AskTheCommunity => GetString();
        public static string Ribbon_About_ToolTip => GetString();
        public static string Ribbon_Test_ToolTip => GetString();
        public static string Ribbon_ExportConnections_ToolTip => GetString();
        public static string Ribbon_ExportSettings_ToolTip => GetString();
        public static string Ribbon_TimeShift_ToolTip => GetString();
        public static string Ribbon_Trace_ToolTip => GetString();
        public static string Ribbon_DataSource_ToolTip => GetString();
        public static string Ribbon_DataSourceQuickSwap_ToolTip => GetString();
        public static string Ribbon_DataSourceQuickSwap_ToolTipTitle => GetString();

        public static string Ribbon_CreateConnection_ToolTipTitle => GetString();
        public static string Ribbon_CreateWritableConnection_ToolTip => GetString();
        public static string Ribbon_CreateWritableConnection_ToolTipTitle => GetString();
        public static string Ribbon_KeepFormating_ToolTipTitle => GetString();
        public static string Ribbon_KeepFormulas_ToolTipTitle => GetString();
        public static string Ribbon_InsertNewMembersOnRefresh_ToolTipTitle => GetString();
        public static string Ribbon_ShowHideToolbar_ToolTipTitle => GetString();
        public static string Ribbon_CloneConnection_ToolTipTitle => GetString();
        public static string Ribbon_Settings_ToolTipTitle => GetString();
        public static string Ribbon_Settings_ToolTip => GetString();
        public static string Ribbon_ProvideFeedback => GetString();
        public static string Ribbon_ShareFeedback => GetString();
        public static string Ribbon_SuggestIdeas => GetString();
        public static string Ribbon_UserResearch => GetString();
        #endregion

        #region TaskPane region
        public static string TaskPane_Ver30_Message1 => GetString();
        public static string TaskPane_Ver30_Message2 => GetString();
        public static string TaskPane_Ver30_Message3 => GetString();
        public static string TaskPane_NoConnection => GetString();
        public static string TaskPane_SyncWarning1 => GetString();
        public static string TaskPane_SyncWarning2 => GetString();
        public static string TaskPane_SyncWarning3 => GetString();
        public static string TaskPane_RefreshBtn => GetString();
        public static string TaskPane_SendAndRefreshBtn => GetString();
        public static string TaskPane_ConnectionDetails => GetString();
        public static string TaskPane_Workspace => GetString();
        public static string TaskPane_Model => GetString();
        public static string TaskPane_Module => GetString();
        public static string TaskPane_View => GetString();
        public static string TaskPane_LastSync => GetString();
        public static string TaskPane_DateTimeFormat => GetString();
        #endregion

        #region LoginDlg region
        public static string LoginDlg_Title => GetString();
        public static string LoginDlg_LoginHeading => GetString();
        public static string LoginDlg_LoginFailedHeading => GetString();
        public static string LoginDlg_LoginPrompt => GetString();
        public static string LoginDlg_ForgotPassword => GetString();
        public static string LoginDlg_UsernameWatermark => GetString();
        public static string LoginDlg_PasswordWatermark => GetString();
        public static string LoginDlg_EditSSO => GetString();
        public static string DlgHelpFindSSOURLTitle => GetString();
        public static string LoginDlg_SSOWatermark => GetString();
        public static string LoginDlg_EnterSSOText => GetString();
        public static string LoginDlg_EditSSOText => GetString();
        public static string LoginDlg_SSOContinueButton => GetString();
        public static string LoginDlg_OrText => GetString();
        public static string DlgButton_Yes => GetString();
        public static string DlgButton_No => GetString();
        public static string DlgButton_OK => GetString();
        public static string DlgButton_Cancel => GetString();
        public static string LoginDlg_SSOButton => GetString();
        public static string DlgButton_Continue => GetString();
        public static string DlgButton_Previous => GetString();
        public static string DlgButton_Next => GetString();
        public static string DlgButton_Finish => GetString();
        public static string DlgButton_Close => GetString();
        public static string DlgButton_Refresh => GetString();
        public static string DlgButton_Login => GetString();
        public static string DlgButton_MakeDefault => GetString();
        public static string DlgButton_Remap => GetString();
        #endregion

        #region ConnectionDlg region
        public static string ConnectionDlg_Title => GetString();
        public static string ConnectionDlg_1Of2 => GetString();
        public static string ConnectionDlg_2Of2 => GetString();
        public static string ConnectionDlg_Heading1 => GetString();
        public static string ConnectionDlg_StartingCell => GetString();
        public static string ConnectionDlg_SelectACustomer => GetString();
        public static string ConnectionDlg_SelectAWorkspace => GetString();
        public static string ConnectionDlg_SelectAModel => GetString();
        public static string ConnectionDlg_SelectAModule => GetString();
        public static string ConnectionDlg_SearchModels => GetString();
        public static string ConnectionDlg_SearchModules => GetString();
        public static string ConnectionDlg_SearchFor => GetString();
        public static string ConnectionDlg_NoResults => GetString();
        public static string ConnectionDlg_DuplicateMemberIDError => GetString();
        public static string ConnectionDlg_WebException => GetString();

        public static string ConnectionDlg_HeadingRemapping => GetString();
        public static string ConnectionDlg_Remapping_CurrentConnection => GetString();
        public static string ConnectionDlg_Remapping_NewConnection => GetString();
        public static string ConnectionDlg_Remapping_Title => GetString();

        #endregion

        #region PivotFilterDlg region
        public static string PivotFilterDlg_Title => GetString();
        public static string PivotFilterDlg_Heading => GetString();
        public static string PivotFilterDlg_CellCount => GetString();
        public static string PivotFilterDlg_CellLimitExceededToolTip => GetString();
        public static string PivotFilterDlg_Description1 => GetString();
        public static string PivotFilterDlg_Connection => GetString();
        public static string PivotFilterDlg_Pages => GetString();
        public static string PivotFilterDlg_Rows => GetString();
        public static string PivotFilterDlg_Columns => GetString();
        public static string PivotFilterDlg_Empty => GetString();
        public static string PivotFilterDlg_RowsMustHaveOneDim => GetString();
        public static string PivotFilterDlg_ColumnsMustHaveOneDim => GetString();
        public static string PivotFilterDlg_SearchMembers => GetString();
        public static string DlgNoContentText => GetString();
        #endregion

        #region ViewDlg region
        public static string ViewDlg_Title => GetString();
        public static string ViewDlg_Heading => GetString();
        public static string ViewDlg_CellCount => GetString();
        public static string ViewDlg_CellLimitExceededToolTip => GetString();
        public static string ViewDlg_Description1 => GetString();
        public static string ViewDlg_Description2Bold => GetString();
        public static string ViewDlg_Description3 => GetString();
        public static string ViewDlg_Connection => GetString();
        public static string ViewDlg_Pages => GetString();
        public static string ViewDlg_Rows => GetString();
        public static string ViewDlg_Columns => GetString();
        public static string ViewDlg_Empty => GetString();
        public static string ViewDlg_RowsMustHaveOneDim => GetString();
        public static string ViewDlg_ColumnsMustHaveOneDim => GetString();
        public static string ViewDlg_SearchMembers => GetString();
        public static string ViewDlg_InvalidView1 => GetString();
        public static string ViewDlg_InvalidView2 => GetString();
        #endregion

        #region HelpAboutDlg / Misc Settings

        public static string AboutDlg_Title => GetString();
        public static string AboutDlg_Heading => GetString();
        public static string AboutDlg_SubHeading => GetString();
        public static string AboutDlg_Compatible => GetString();
        public static string AboutDlg_Version => GetString();
        public static string AboutDlg_Copyright => GetString();
        public static string AboutDlg_SessionId => GetString();
        public static string URL_Dorrilia => GetString();
        public static string URL_AddIn_Help => GetString();
        public static string URL_HelpFindSSOURL => GetString();
        public static string AboutDlg_LogFilesButtonText => GetString();
        public static string DlgHelpButtonText => GetString();
        public static string HyperlinkAsButtonSuffix => GetString();
        public static string AboutDlg_ApplicationVersion => GetString();
        public static string AboutDlg_UpgradeLinkText => GetString();
        public static string AboutDlg_WindowsVersionHeader => GetString();
        public static string AboutDlg_HasUpdater => GetString();
        public static string AboutDlg_WindowsBuildHeader => GetString();
        public static string AboutDlg_CLR_BuildHeader => GetString();
        public static string AboutDlg_AddInsHeader => GetString();
        public static string AboutDlg_ExcelVersionHeader => GetString();

        #endregion

        #region MessageDlg region

        public static string MessageDlg_DorriliaTitle => GetString();
        public static string MessageDlg_OldVersionInstalled_3_0a => GetString();
        public static string MessageDlg_OldVersionInstalled_3_0b => GetString();
        public static string MessageDlg_LoggingOut => GetString();
        public static string MessageDlg_StopCellEditing => GetString();
        public static string MessageDlg_SheetLocked => GetString();
        public static string MessageDlg_WorkbookStructureLocked => GetString();
        public static string MessageDlg_WorkbookStructureLocked2 => GetString();
        public static string MessageDlg_Warning => GetString();
        public static string MessageDlg_CurrentSheetContainsData => GetString();
        public static string MessageDlg_CloneConnectionTitle => GetString();
        public static string MessageDlg_NoConnectionData => GetString();
        public static string MessageDlg_CloneConnectionConfirmation => GetString();
        public static string MessageDlg_PivotWarningTitle => GetString();
        public static string MessageDlg_PivotWarningMessage1 => GetString();
        public static string MessageDlg_PivotWarningMessage2 => GetString();
        public static string MessageDlg_RefreshingWorksheet => GetString();
        public static string MessageDlg_InsufficientPermissionTitle => GetString();
        public static string MessageDlg_InsufficientPermissionMessage1 => GetString();
        public static string MessageDlg_PleaseLogIn => GetString();
        public static string MessageDlg_DimensionLimitExceededTitle => GetString();
        public static string MessageDlg_DimensionLimitExceededMessage1 => GetString();
        public static string MessageDlg_DimensionLimitExceededMessage2 => GetString();

        public static string MessageDlg_CellLimitExceededTitle => GetString();
        public static string MessageDlg_CellLimitExceededMessage1 => GetString();
        public static string MessageDlg_CellLimitExceededMessage2 => GetString();

        public static string MessageDlg_RowLimitExceededTitle => GetString();
        public static string MessageDlg_RowLimitExceededMessage1 => GetString();
        public static string MessageDlg_RowLimitExceededMessage2 => GetString();

        public static string MessageDlg_ColumnLimitExceededTitle => GetString();
        public static string MessageDlg_ColumnLimitExceededMessage1 => GetString();
        public static string MessageDlg_ColumnLimitExceededMessage2 => GetString();

        public static string MessageDlg_SubOptimalGridShapeTitle => GetString();
        public static string MessageDlg_SubOptimalGridShape1 => GetString();
        public static string MessageDlg_SubOptimalGridShape2 => GetString();

        public static string MessageDlg_ModuleAccessErrorTitle => GetString();
        public static string MessageDlg_ModuleAccessNoDimensionMembers => GetString();
        public static string MessageDlg_ModuleAccessMultipleDimensionMembersLimitExceeded => GetString();
        public static string MessageDlg_ModuleAccess_NotEnoughDimensions => GetString();
        public static string MessageDlg_DuplicateMemberIDError => GetString();
        public static string MessageDlg_DuplicateViewHeader => GetString();
        public static string MessageDlg_NewerVersionDetected => GetString();
        public static string MessageDlg_CantRemapType => GetString();
        public static string MessageDlg_DuplicateConnections => GetString();
        #endregion

        #region Data Sources management

        public static string DataSourceDlg_Title => GetString();
        public static string DataSourceDlg_Heading => GetString();
        public static string DataSourceDlg_SourcesHeader => GetString();
        public static string DataSourceDlg_SelectedSource_Name => GetString();
        public static string DataSourceDlg_SelectedSource_CDAURL => GetString();
        public static string DataSourceDlg_TestConnection_Btn => GetString();
        public static string DataSourceDlg_SelectedSource_SSOToggle => GetString();
        public static string DataSourceDlg_SelectedSource_SSOURL => GetString();
        public static string DataSourceDlg_SSOPathHelpDescription => GetString();
        #endregion

        #region Time Shift
        public static string TimeShiftDlg_Title => GetString();
        public static string TimeShiftDlg_Heading => GetString();
        public static string TimeShiftDlg_Description => GetString();
        public static string TimeShiftDlg_Sheets => GetString();
        public static string TimeShiftDlg_TimePeriods => GetString();
        #endregion

        #region Refresh Workbook
        public static string RefreshWorkbookDlg_Title => GetString();
        public static string RefreshWorkbookDlg_Heading => GetString();
        public static string RefreshWorkbookDlg_Description => GetString();
        public static string RefreshWorkbookDlg_DateTimeFormat => GetString();
        public static string RefreshWorkbookDlg_Connections => GetString();
        public static string RefreshWorkbookDlg_InsufficientPermissionMessage => GetString();
        public static string RefreshWorkbookDlg_MajorChangeMesssage => GetString();
        public static string RefreshWorkbookDlg_SuccessMesssage => GetString();
        public static string RefreshWorkbookDlg_RefreshFail => GetString();
        public static string RefreshWorkbookDlg_RefreshSuccess => GetString();

        public static string RefreshWorkbookDlg_LastRefreshed => GetString();

        #endregion

        #region ProgressMessage region

        public static string ProgressMessage_Create => GetString();
        public static string ProgressMessage_Pivot => GetString();
        public static string ProgressMessage_Refresh => GetString();
        public static string ProgressMessage_Writeback => GetString();

        public static string ProgressMessage_CreateHeading => GetString();
        public static string ProgressMessage_PivotHeading => GetString();
        public static string ProgressMessage_RefreshHeading => GetString();
        public static string ProgressMessage_WritebackHeading => GetString();

        public static string ProgressMessage_CreateStrapline => GetString();
        public static string ProgressMessage_PivotStrapline => GetString();
        public static string ProgressMessage_PivotRefreshStrapline => GetString();
        public static string ProgressMessage_RefreshStrapline => GetString();
        public static string ProgressMessage_WritebackStrapline => GetString();

        public static string ProgressMessage_CreatingStepXofN => GetString();
        public static string ProgressMessage_PivotingStepXofN => GetString();
        public static string ProgressMessage_RefreshingStepXofN => GetString();

        public static string ProgressMessage_RefreshComplete => GetString();
        public static string ProgressMessage_Ready => GetString();
        public static string ProgressMessage_CheckingUserAccess => GetString();
        public static string ProgressMessage_SynchingWithQUATAVIO => GetString();
        public static string ProgressMessage_CheckingForChanges => GetString();
        public static string ProgressMessage_RequestionCellData => GetString();
        public static string ProgressMessage_SavingWritables => GetString();
        public static string ProgressMessage_WritingCellData => GetString();
        public static string ProgressMessage_SendingWriteback => GetString();
        public static string ProgressMessage_ReceivingWritebackResult => GetString();
        public static string ProgressMessage_PerformingGroupSync => GetString();
        public static string ProgressMessage_AddingNewSheets => GetString();
        public static string ProgressMessage_RepositioningSheets => GetString();
        public static string ProgressMessage_CompletedSuccessfully => GetString();
        public static string ProgressMessage_CompletedWithMessages1 => GetString();
        public static string ProgressMessage_CompletedWithMessages2 => GetString();
        public static string ProgressMessage_Error => GetString();
        public static string ProgressMessage_NamedRangeError => GetString();
        public static string ProgressMessage_PermissionDenied => GetString();
        public static string ProgressMessage_DimensionalityChanged => GetString();
        public static string ProgressMessage_ViewDimensionalityChanged => GetString();
        public static string ProgressMessage_ActivePageMemberUnavailableError => GetString();
        public static string ProgressMessage_Cancelled => GetString();
        public static string ProgressMessage_MaxDimensionItemCountExceededError => GetString();
        public static string ProgressMessage_DimensionCellCountError => GetString();
        public static string ProgressMessage_DimensionCountError => GetString();
        public static string ProgressMessage_RowLimitExceeded => GetString();
        public static string ProgressMessage_ColumnLimitExceeded => GetString();
        public static string ProgressMessage_CellLimitExceeded => GetString();
        public static string ProgressMessage_DuplicateMemberIDError => GetString();
        public static string ProgressMessage_DuplicateAxisError => GetString();
        public static string ProgressMessage_WorksheetLockedError => GetString();

        public static string ProgressOperationTitle_GroupSync => GetString();
        public static string ProgressOperationTitle_Create => GetString();
        public static string ProgressOperationTitle_Disconnect => GetString();
        public static string ProgressOperationTitle_RenameAndReposition => GetString();
        #endregion

        #region UpdatesMessage
        public static string RefreshMessage_ListAddedToPageDimension_Singular => GetString();

        public static string RefreshMessage_ListAddedToPageDimension_Plural => GetString();

        public static string RefreshMessage_ListRemovedFromPageDimension_Singular => GetString();

        public static string RefreshMessage_ListRemovedFromPageDimension_Plural => GetString();

        public static string RefreshMessage_SelectedPageMemberRemoved_Singular => GetString();

        public static string RefreshMessage_SelectedPageMemberRemoved_Plural => GetString();

        public static string RefreshMessage_SelectedPageMemberUpdated_Singular => GetString();

        public static string RefreshMessage_SelectedPageMemberUpdated_Plural => GetString();

        public static string RefreshMessage_RowDimensionMembersAdded_Singular => GetString();
        public static string RefreshMessage_RowDimensionMembersAdded_Plural => GetString();
        public static string RefreshMessage_RowDimensionMembersRemoved_Singular => GetString();
        public static string RefreshMessage_RowDimensionMembersRemoved_Plural => GetString();
        public static string RefreshMessage_ColumnDimensionMembersAdded_Singular => GetString();
        public static string RefreshMessage_ColumnDimensionMembersAdded_Plural => GetString();
        public static string RefreshMessage_ColumnDimensionMembersRemoved_Singular => GetString();
        public static string RefreshMessage_ColumnDimensionMembersRemoved_Plural => GetString();

        public static string RefreshMessage_RowsHaveBeenInsertedIntoView_Singular => GetString();
        public static string RefreshMessage_RowsHaveBeenInsertedIntoView_Plural => GetString();
        public static string RefreshMessage_ColumnsHaveBeenInsertedIntoView_Singular => GetString();
        public static string RefreshMessage_ColumnsHaveBeenInsertedIntoView_Plural => GetString();

        public static string RefreshMessage_RowsHaveBeenDeletedFromView_Singular => GetString();
        public static string RefreshMessage_RowsHaveBeenDeletedFromView_Plural => GetString();
        public static string RefreshMessage_ColumnsHaveBeenDeletedFromView_Singular => GetString();
        public static string RefreshMessage_ColumnsHaveBeenDeletedFromView_Plural => GetString();

        public static string RefreshMessage_and => GetString();
        #endregion

        #region Settings Dlg
        public static string SettingsDlg_Title => GetString();
        public static string SettingsDlg_Heading => GetString();
        public static string SettingsDlg_Description => GetString();
        public static string SettingsDlg_KeepFormating => GetString();
        public static string SettingsDlg_KeepFormating_Description => GetString();
        public static string SettingsDlg_KeepFormulas => GetString();
        public static string SettingsDlg_KeepFormulas_Description => GetString();
        public static string SettingsDlg_ApplyDorriliaStyling => GetString();
        public static string SettingsDlg_ApplyDorriliaStyling_Description => GetString();
        public static string SettingsDlg_InsertNewMembersOnRefresh => GetString();
        public static string SettingsDlg_InsertNewMembersOnRefresh_Description => GetString();
        public static string SettingsDlg_DisplayConnectionDetails => GetString();
        public static string SettingsDlg_DisplayConnectionDetails_Description => GetString();
        public static string SettingsDlg_MakeDefault => GetString();
        #endregion

        #region Send & Refresh Dlg

        public static string SendAndRefreshDlg_SendAndRefreshBtn => GetString();
        public static string SendAndRefreshDlg_DiscardChangesBtn => GetString();
        public static string SendAndRefreshDlg_ReapplyChangesBtn => GetString();
        public static string SendAndRefreshDlg_RefreshFailed => GetString();
        public static string SendAndRefreshDlg_DataStale => GetString();
        public static string SendAndRefreshDlg_Changes => GetString();
        public static string SendAndRefreshDlg_SingularChange => GetString();
        public static string SendAndRefreshDlg_PluralChange => GetString();
        public static string SendAndRefreshDlg_DataGridNavigate => GetString();

        public static string SendAndRefreshProgressDlg_FoundChanges => GetString();
        public static string SendAndRefreshProgressDlg_NoChangesFound => GetString();
        public static string SendAndRefreshProgressDlg_ErrorFindingChanges => GetString();
        public static string SendAndRefreshProgressDlg_ErrorSyncingConnections => GetString();
        public static string SendAndRefreshProgressDlg_Title => GetString();
        public static string SendAndRefreshProgressDlg_Sending => GetString();
        public static string SendAndRefreshProgressDlg_Finding => GetString();
        public static string SendAndRefreshProgressDlg_Syncing => GetString();
        public static string SendAndRefreshProgressDlg_CloseBtn => GetString();
        public static string SendAndRefreshProgressDlg_CancelBtn => GetString();
        public static string SendAndRefreshProgressDlg_ContinueBtn => GetString();
        public static string SendAndRefreshProgressDlg_Sent => GetString();
        public static string SendAndRefreshProgressDlg_Error => GetString();
        public static string SendAndRefreshProgressDlg_Refreshing => GetString();
        public static string SendAndRefreshProgressDlg_Refreshed => GetString();
        public static string SendAndRefreshProgressDlg_Success => GetString();
        public static string SendAndRefreshProgressDlg_DataUpdated => GetString();
        public static string SendAndRefreshProgressDlg_UpdatingChanges => GetString();
        public static string SendAndRefreshProgressDlg_UnknownError => GetString();
        public static string SendAndRefreshProgressDlg_DuplicateInHeaders => GetString();
        public static string SendAndRefreshProgressDlg_ChangesDetected => GetString();

        public static string SendAndRefreshDlg_CellLimitExceeded => GetString();

        #endregion

        #region Multi sheet connection

        public static string MultiSheetConnection_Title => GetString();
        public static string MultiSheetConnection_SyncSheets => GetString();

        #endregion
    }
}
