/*
 * Maps app state to the conflict view model, formatting the summary with the selected connection's
 * conflict count, or 0 when absent.
 */
using Dorrilia.Addins.Excel.Selectors;
using Dorrilia.Addins.Excel.States;

namespace Dorrilia.Addins.Excel.Import.Conflict
{
	public static class ConflictSelectors
	{
		public static Selector<AppState, ConflictViewModel> ConflictSelector = new Selector<AppState, ConflictViewModel>(state =>
		{
			return new ConflictViewModel(
				string.Format(Properties.Resources.ConflictView_Summary, state.Connection.GetSelectedConnection()?.Conflicts?.Count ?? 0)
			);
		});
	}
}
