/*
 * Action pairing a query context with the import step being synchronized; equality requires equal
 * steps and equal contexts.
 */
using Dorrilia.Addins.Excel.Import.States;
using Dorrilia.Redux;

namespace Dorrilia.Addins.Excel.Import.Actions
{
	public class SynchronizeCurrentAction : IAction
	{
		public QueryContext QueryContext { get; }
		public ImportStep Step { get; }

		public SynchronizeCurrentAction(QueryContext queryContext, ImportStep step)
		{
			this.QueryContext = queryContext;
			this.Step = step;
		}

		public override bool Equals(object obj)
		{
			return this.Equals(obj as SynchronizeCurrentAction);
		}

		public bool Equals(SynchronizeCurrentAction other)
		{
			// other is tested first, so other.Step is never read on null; a null QueryContext on
			// this instance makes the result false.
			return other != null && this.Step.Equals(other.Step)
			                     && this.QueryContext != null
			                     && this.QueryContext.Equals(other.QueryContext);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}
}
