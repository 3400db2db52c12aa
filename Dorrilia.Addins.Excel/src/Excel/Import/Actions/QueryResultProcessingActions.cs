/*
 * Success and end actions for the stage that turns a query result into sheet cells and ranges. The
 * success factory passes its arguments, including the rows and columns to delete, straight to the
 * action's constructor.
 */
using System.Collections.Generic;
using Dorrilia.Addins.Excel.Import.Utils;
using Dorrilia.Addins.Excel.Import.Utils.Grid.Ranges;
using Dorrilia.Redux;

namespace Dorrilia.Addins.Excel.Import.Actions
{
	public class QueryResultProcessingEndAction : IAction
	{
		public string SheetName { get;}

		public QueryResultProcessingEndAction(string sheetName)
		{
			SheetName = sheetName;
		}

		/// <summary>
		/// Two end actions match when their sheet names are equal, including when both are null; a
		/// null argument never matches.
		/// </summary>
		public bool Equals(QueryResultProcessingEndAction other)
		{
			if (other == null)
			{
				return false;
			}
			else
			{
				return SheetName == other.SheetName || (SheetName != null && SheetName.Equals(other.SheetName));
			}
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}

	public static class QueryResultProcessingActions
	{
		public static QueryResultProcessingSuccessAction QueryResultProcessingSuccess(
			QueryDataSuccessAction action,
			QueryContext queryContext,
			CellProperty[,] apiCellsProperty,
			BlockRanges blocks,
			List<RangeProperty> rowsToBeDeleted,
			List<RangeProperty> columnsToBeDeleted)
		{
			return new QueryResultProcessingSuccessAction(
				action,
				queryContext,
				apiCellsProperty,
				blocks,
				rowsToBeDeleted,
				columnsToBeDeleted);
		}

		public static QueryResultProcessingEndAction QueryResultProcessingEnd(string sheetName)
		{
			return new QueryResultProcessingEndAction(sheetName);
		}
	}
}
