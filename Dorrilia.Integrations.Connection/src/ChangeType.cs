/*
 * Describes a change as a set of bits: the low bits say what kind of change happened (new,
 * unavailable, added, removed, selected, deselected, changed) and the higher bits say where (page,
 * column or row dimension, member, page member, row, column, ordering). The composite names are
 * those bit combinations computed in advance. Many names are aliases for one value, so a switch
 * cannot list two of them and ToString shows only one, which means callers should compare values
 * or test bits.
 */
namespace Dorrilia.Integrations.Connection
{
    [System.Flags]
    public enum ChangeType
    {
        /// <summary>
        /// None is zero, so HasFlag(None) is true for every value and only an equality test detects
        /// it.
        /// </summary>
        None = 0,
        IsNew = 1,
        IsUnavailable = 2,
        IsAdded = 4,
        IsRemoved = 8,
        IsSelected = 16, // 0x00000010
        IsDeselected = 32, // 0x00000020
        IsChanged = 64, // 0x00000040
        PageDimension = 128, // 0x00000080
        ColumnDimension = 256, // 0x00000100
        RowDimension = 512, // 0x00000200
        Member = 1024, // 0x00000400
        PageMember = 2048, // 0x00000800
        Row = 4096, // 0x00001000
        Column = 8192, // 0x00002000
        OrderingChanged = 16384, // 0x00004000
        /// <summary>
        /// 133 = 128 + 4 + 1, so this value sets PageDimension, IsAdded and IsNew, while the other
        /// page dimension values carry one kind bit each.
        /// </summary>
        PageDimensionIsNew = 133, // 0x00000085
        PageDimensionUnavailable = 130, // 0x00000082
        PageDimensionAdded = 132, // 0x00000084
        PageDimensionRemoved = 136, // 0x00000088
        ColumnDimensionUnavailable = 258, // 0x00000102
        ColumnDimensionAdded = 260, // 0x00000104
        ColumnDimensionRemoved = 264, // 0x00000108
        RowDimensionUnavailable = 514, // 0x00000202
        RowDimensionAdded = 516, // 0x00000204
        RowDimensionRemoved = 520, // 0x00000208
        SelectedPageMemberUnavailable = 2066, // 0x00000812
        SelectedPageMemberChanged = 2128, // 0x00000850
        MemberUnavailable = 1026, // 0x00000402
        MemberIsNewAndSelected = 1041, // 0x00000411
        MemberIsNewAndNotSelected = 1025, // 0x00000401
        MemberHasBeenSelected = 1040, // 0x00000410
        MemberHasBeenDeselected = 1056, // 0x00000420
        /// <summary>
        /// 1036 = 1024 + 8 + 4, so a move is a member with both IsRemoved and IsAdded set, and a
        /// test for either bit alone also matches a move.
        /// </summary>
        MemberHasBeenMoved = 1036, // 0x0000040C
        RowDeleted = 4098, // 0x00001002
        RowInserted = 4097, // 0x00001001
        /// <summary>
        /// 20480 = 16384 + 4096, that is OrderingChanged with Row; the member variant below adds
        /// 1024.
        /// </summary>
        RowOrderingChanged = 20480, // 0x00005000
        RowMemberOrderingChanged = 21504, // 0x00005400
        ColumnDeleted = 8194, // 0x00002002
        ColumnInserted = 8193, // 0x00002001
        ColumnOrderingChanged = 24576, // 0x00006000
        ColumnMemberOrderingChanged = 25600, // 0x00006400
        MemberRemoved = Member | IsRemoved,
        MemberHasBeenRemoved = MemberRemoved,
        MemberAdded = Member | IsAdded,
        /// <summary>
        /// Inserted names use the IsNew bit and Added names use IsAdded, so MemberInserted is 1025
        /// but MemberAdded is 1028.
        /// </summary>
        MemberInserted = MemberIsNewAndNotSelected,
        MemberMoved = MemberHasBeenMoved,
        MemberFilteredOut = MemberUnavailable,
        PageMemberUnavailable = PageMember | IsUnavailable,
        SelectedPageMemberRemoved = PageMember | IsSelected | IsRemoved,
        RowMemberAdded = Row | Member | IsAdded,
        RowMemberRemoved = Row | Member | IsRemoved,
        RowMemberListChanged = Row | Member | IsChanged,
        ColumnMemberAdded = Column | Member | IsAdded,
        ColumnMemberRemoved = Column | Member | IsRemoved,
        ColumnMemberListChanged = Column | Member | IsChanged,
        // Names the GUI (Dorrilia.Plugins.Excel.GUI) compares ConnectionChange.Change with: the same changes under its names,
        // then the user's sheet edits that make the data not writable (own bits).
        UserAppliedRowInsert = RowInserted,
        UserAppliedColumnInsert = ColumnInserted,
        UserAppliedRowDelete = RowDeleted,
        UserAppliedColumnDelete = ColumnDeleted,
        DimensionMemberAdded = MemberIsNewAndSelected,
        DimensionMemberNotFound = MemberRemoved,
        PageDimensionNotFound = PageDimensionRemoved,
        SelectedPageMemberRemovedFromSystem = SelectedPageMemberUnavailable,
        /// <summary>
        /// These values start at 0x8000, above OrderingChanged, so they share no bit with any value
        /// above.
        /// </summary>
        SheetRenamedByUser = 0x00008000,
        GridMemberListAppliedByUser = 0x00010000,
        UserAppliedMultipleRowDimensionsInView = 0x00020000,
        UserAppliedMultipleColumnDimensionsInView = 0x00040000,
        UserAppliedCriteriaGreaterThan1ToDimensionInView = 0x00080000,
        UserAppliedNonListItemToColumn = 0x00100000,
        UserAppliedNonListItemToRow = 0x00200000,
        UserAppliedNonListItemToPage = 0x00400000,
    }
}
