/*
 * Lists the stages and outcomes a refresh can report, in three blocks: normal progress steps,
 * detected problems, and names the GUI uses. Most values are implicit, so inserting a member
 * shifts every later number up to the next explicit one, and the last block contains aliases
 * sharing values with earlier members.
 */
namespace Dorrilia.Plugins.Business
{
    public enum RefreshProgressState
    {
        #region Standard Progress Messages

        Ready,

        CheckingUserAccess,

        SynchingWithWorksheet,

        SynchingWithQUATAVIO,

        CheckingForChanges,

        ReadingCellData,

        RequestingCellData,

        WritingCellData,

        BuildingWritables,
        
        SavingWritables,

        SendingMutation,

        RequestingMutationResult,

        PerformingGroupSync,

        AddingNewSheets,

        RepositioningSheets,

        /// <summary>
        /// The explicit 18 leaves 15 to 17 unused after RepositioningSheets, which is 14.
        /// </summary>
        DisconnectingSheet = 18,

        /// <summary>
        /// 20 leaves 19 unused; CompletedWithMessages then takes 21.
        /// </summary>
        CompletedSuccessfully = 20,

        #endregion

        #region Detected Issues Progress Messages

        CompletedWithMessages,

        /// <summary>
        /// Problem states restart at 50 and run implicitly from DimensionalityError at 51 to
        /// CellLimitExceeded at 64.
        /// </summary>
        Cancelled = 50,

        DimensionalityError,

        ActivePageMemberAccessError,

        PermissionError,

        NamedRangeError,

        UnexpectedError,

        DimensionItemCountError,

        DimensionCellCountError,

        DimensionCountError,

        DuplicateMemberIdError,

        WorksheetLockedError,

        DuplicateAxisError,

        RowLimitExceeded,

        ColumnLimitExceeded,

        CellLimitExceeded,

        #endregion

        #region Names the GUI (Dorrilia.Plugins.Excel.GUI) uses

        // New states, implicitly 65 upward. Aliases follow them so the implicit numbering is not disturbed.
        Attemping,
        AttemptingSuccessful,
        OpenAppComplete,
        RefreshComplete,
        RefreshSuccessful,
        RefreshError,
        PageLoaded,
        SourceUDFNotSupported,
        ListsProcessed,
        ValidatingConnection,
        GeneratingReport,
        RequestingDorriliaSelectedPageMembers,
        Unknown,
        DataIsNotWritable,
        /// <summary>
        /// WriteError closes the implicit run at 79, so the aliases below add no new values.
        /// </summary>
        WriteError,

        /// <summary>
        /// Complete and Completed both equal 20, so converting 20 back to a name may yield any of
        /// the three names sharing it.
        /// </summary>
        Complete = CompletedSuccessfully,
        Completed = CompletedSuccessfully,
        CompleteWithWarnings = CompletedWithMessages,
        Disconnecting = DisconnectingSheet,
        RepositionSheets = RepositioningSheets,
        SyncingDorriliaDataWithQUATAVIO = SynchingWithQUATAVIO,
        CreatingNewSheetsAndWritingData = AddingNewSheets,
        NamedRangeMissing = NamedRangeError,
        WorkSheetLocked = WorksheetLockedError,
        DuplicateMemberID = DuplicateMemberIdError,
        ViewDuplicateAxisDimensions = DuplicateAxisError,
        UserDoesNotHaveAccess = PermissionError,
        FailedToRetrieveDimensionMemberCount = DimensionCountError,
        ActivePageItemMemberNotFound = ActivePageMemberAccessError,
        DimensionMembersLimitExceeded = DimensionItemCountError,
        ExceptionErrorRefreshing = UnexpectedError,
        /// <summary>
        /// ExceptionErrorRefreshing and GeneralError both equal UnexpectedError, which is 55.
        /// </summary>
        GeneralError = UnexpectedError,

        #endregion
    }
}
