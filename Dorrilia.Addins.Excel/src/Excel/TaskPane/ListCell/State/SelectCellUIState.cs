/*
 * Holds the selected list cell's row, column, allowed members, dimension id and value, immutably;
 * changes come through the copy constructor.
 */
using System.Collections.Generic;
using Dorrilia.Addins.Excel.States;
using Quatavio.Service.Client.BModel;

namespace Dorrilia.Addins.Excel.TaskPane.ListCell.State
{
    /// <summary>
    /// The list cell picked on the sheet: its position, the members it may take and its value.
    /// </summary>
    public class SelectCellUIState
    {
        public SelectCellUIState(int row, int column, List<DimensionMember> members, long dimensionId, string value)
        {
            Row = row;
            Column = column;
            Members = members;
            DimensionId = dimensionId;
            Value = value;
        }

        /// <summary>
        /// Unnamed members keep their previous values. For example, new { Row = 5L } becomes the
        /// int 5 through Convert.ChangeType. A null Value or Members clears that property, while a
        /// null Row, Column or DimensionId keeps the old number.
        /// </summary>
        public SelectCellUIState(SelectCellUIState previous, object changes) : this(
            StateChanges.Pick(changes, nameof(Row), previous.Row),
            StateChanges.Pick(changes, nameof(Column), previous.Column),
            StateChanges.Pick(changes, nameof(Members), previous.Members),
            StateChanges.Pick(changes, nameof(DimensionId), previous.DimensionId),
            StateChanges.Pick(changes, nameof(Value), previous.Value))
        {
        }

        public int Row { get; }
        public int Column { get; }
        public List<DimensionMember> Members { get; }
        public long DimensionId { get; }
        public string Value { get; }
    }
}
