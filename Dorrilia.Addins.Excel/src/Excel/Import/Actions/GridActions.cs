/*
 * Static factories that wrap their arguments in grid actions: cleaning one connection's sheet
 * ranges, inserting or deleting row labels, and inserting column labels, from lists of member
 * hashed values. Each returns a new action built from the given argument.
 */
using System.Collections.Generic;
using Dorrilia.Addins.Excel.Connection.States;
using Dorrilia.Addins.Excel.Import.Utils;
using Dorrilia.Addins.Excel.Import.Utils.Grid.Ranges;

namespace Dorrilia.Addins.Excel.Import.Actions
{
	public static class GridActions
	{
		public static CleanConnectionSheetsRangesAction CleanConnectionSheetsRanges(ConnectionModel connection)
		{
			return new CleanConnectionSheetsRangesAction(connection);
		}
		public static InsertRowLabelsAction InsertRowLabels(List<MemberHashedValuesEnumerable> rowLabels)
		{
			return new InsertRowLabelsAction(rowLabels);
		}

		public static InsertColumnLabelsAction InsertColumnsLabels(List<MemberHashedValuesEnumerable> columnLabels)
		{
			return new InsertColumnLabelsAction(columnLabels);
		}

		public static DeleteRowLabelsAction DeleteRowLabels(List<MemberHashedValuesEnumerable> rowLabels)
		{
			return new DeleteRowLabelsAction(rowLabels);
		}
	}
}
