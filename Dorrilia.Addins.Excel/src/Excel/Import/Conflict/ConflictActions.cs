/*
 * Actions driving the conflict dialog: showing and hiding it, replacing the list of conflict
 * ranges, and choosing mine or theirs. The four empty action types carry no data, so their type is
 * all they convey.
 */
using System.Collections.Generic;
using Dorrilia.Addins.Excel.Import.Utils.Grid.Ranges;
using Dorrilia.Redux;

namespace Dorrilia.Addins.Excel.Import.Conflict
{
	public class ShowConflictAction : IAction
	{

	}

	public class HideConflictAction : IAction
	{

	}

	public class AcceptTheirAction : IAction
	{

	}

	public class AcceptMineAction : IAction
	{

	}

	public static class ConflictActions
	{
		public static ShowConflictAction ShowConflict()
		{
			return new ShowConflictAction();
		}

		public static HideConflictAction HideConflict()
		{
			return new HideConflictAction();
		}

		public static UpdateConflictAction UpdateConflict(List<RangeProperty> conflicts)
		{
			return new UpdateConflictAction(conflicts);
		}

		public static AcceptTheirAction AcceptTheir()
		{
			return new AcceptTheirAction();
		}

		public static AcceptMineAction AcceptMine()
		{
			return new AcceptMineAction();
		}
	}
}
