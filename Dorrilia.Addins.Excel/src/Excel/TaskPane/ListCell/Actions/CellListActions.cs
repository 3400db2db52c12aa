/*
 * Defines the list-cell actions and a static class whose methods build them. SelectListCellAction
 * carries the same five values SelectCellUIState keeps, and ChangeListCellItemAction carries the
 * picked combo box item. UnselectListCellAction carries nothing, and every action is immutable
 * once built.
 */
using System.Collections.Generic;
using Dorrilia.Addins.Excel.Components.Model;
using Dorrilia.Redux;
using Quatavio.Service.Client.BModel;

namespace Dorrilia.Addins.Excel.TaskPane.ListCell.Actions
{
    /// <summary>
    /// A list-formatted cell was selected on the sheet: its position, the members it may take and its value.
    /// </summary>
    public class SelectListCellAction : IAction
    {
        /// <summary>
        /// Members is stored as passed, not copied, so later changes to the caller's list show
        /// through the action.
        /// </summary>
        public SelectListCellAction(int row, int column, List<DimensionMember> members, long dimensionId, string value)
        {
            Row = row;
            Column = column;
            Members = members;
            DimensionId = dimensionId;
            Value = value;
        }

        public int Row { get; }
        public int Column { get; }
        public List<DimensionMember> Members { get; }
        public long DimensionId { get; }
        public string Value { get; }
    }

    /// <summary>
    /// Its type alone is the message; there is no data to carry.
    /// </summary>
    public class UnselectListCellAction : IAction
    {
    }

    /// <summary>
    /// Another item was picked for the selected list cell.
    /// </summary>
    public class ChangeListCellItemAction : IAction
    {
        public ChangeListCellItemAction(ReduxComboBoxItem newListCellItem)
        {
            // this. is needed because the parameter and the property share the name
            // newListCellItem.
            this.newListCellItem = newListCellItem;
        }

        public ReduxComboBoxItem newListCellItem { get; }
    }

    public static class CellListActions
    {
        public static SelectListCellAction SelectListCell(int row, int column, List<DimensionMember> members, long dimensionId, string value) =>
            new SelectListCellAction(row, column, members, dimensionId, value);

        public static UnselectListCellAction UnselectListCell() => new UnselectListCellAction();

        public static ChangeListCellItemAction ChangeListCellItem(ReduxComboBoxItem item) => new ChangeListCellItemAction(item);
    }
}
