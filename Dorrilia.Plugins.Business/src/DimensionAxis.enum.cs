/*
 * Defines ChangeType, a bit-flag set that describes what changed, and DimensionAxis, a plain none,
 * row or column selector. Each ChangeType value combines a target bit (page, column or row
 * dimension, member, page member, row, column) with a bit for the kind of change. The named
 * combinations are ORs of those single bits, so they can be tested with masks or HasFlag.
 */
using System;

namespace Dorrilia.Plugins.Business
{
    /// <summary>
    /// Each single bit has its own power of two, from 0x1 to 0x4000, so every combination can be
    /// split back into its parts.
    /// </summary>
    [Flags]
    public enum ChangeType
    {
        None = 0x00000000,
        IsNew = 0x00000001,
        IsUnavailable = 0x00000002,
        IsAdded = 0x00000004,
        IsRemoved = 0x00000008,
        IsSelected = 0x00000010,
        IsDeselected = 0x00000020,
        IsChanged = 0x00000040,
        PageDimension = 0x00000080,
        ColumnDimension = 0x00000100,
        RowDimension = 0x00000200,
        Member = 0x00000400,
        PageMember = 0x00000800,
        Row = 0x00001000,
        Column = 0x00002000,
        OrderingChanged = 0x00004000,
        /// <summary>
        /// This value includes IsAdded: 0x80|0x4|0x1 = 0x85. A HasFlag test for PageDimensionAdded
        /// (0x84) also matches it, so use an exact comparison when the two must be told apart.
        /// </summary>
        PageDimensionIsNew = (PageDimension | IsAdded | IsNew),
        PageDimensionUnavailable = (PageDimension | IsUnavailable),
        PageDimensionAdded = (PageDimension | IsAdded),
        PageDimensionRemoved = (PageDimension | IsRemoved),
        ColumnDimensionUnavailable = (ColumnDimension | IsUnavailable),
        ColumnDimensionAdded = (ColumnDimension | IsAdded),
        ColumnDimensionRemoved = (ColumnDimension | IsRemoved),
        RowDimensionUnavailable = (RowDimension | IsUnavailable),
        RowDimensionAdded = (RowDimension | IsAdded),
        RowDimensionRemoved = (RowDimension | IsRemoved),
        SelectedPageMemberUnavailable = (PageMember | IsSelected | IsUnavailable),
        SelectedPageMemberChanged = (PageMember | IsSelected | IsChanged),
        MemberUnavailable = (Member | IsUnavailable),
        MemberIsNewAndSelected = (Member | IsNew | IsSelected),
        MemberIsNewAndNotSelected = (Member | IsNew),
        MemberHasBeenSelected = (Member | IsSelected),
        MemberHasBeenDeselected = (Member | IsDeselected),
        /// <summary>
        /// A move is written as added and removed at once: 0x400|0x4|0x8 = 0x40C.
        /// </summary>
        MemberHasBeenMoved = (Member | IsAdded | IsRemoved),
        RowDeleted = (Row | IsUnavailable),
        RowInserted = (Row | IsNew),
        RowOrderingChanged = (Row | OrderingChanged),
        /// <summary>
        /// This value has three bits, 0x1000|0x400|0x4000 = 0x5400, so it also contains
        /// RowOrderingChanged.
        /// </summary>
        RowMemberOrderingChanged = (Row | Member | OrderingChanged),
        ColumnDeleted = (Column | IsUnavailable),
        ColumnInserted = (Column | IsNew),
        ColumnOrderingChanged = (Column | OrderingChanged),
        ColumnMemberOrderingChanged = (Column | Member | OrderingChanged)
    }

    /// <summary>
    /// This enum is not marked Flags, so Row|Column (3) has no name.
    /// </summary>
    public enum DimensionAxis
    {
        None    = 0,
        Row     = 1,
        Column  = 2
    }
}
