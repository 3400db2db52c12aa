/*
 * Action that moves the import to a given ImportStep; two instances are equal when they hold the
 * same step.
 */
using Dorrilia.Addins.Excel.Import.States;
using Dorrilia.Redux;

namespace Dorrilia.Addins.Excel.Import.Actions
{
	public class StepImport : IAction
	{
		public ImportStep Step { get; private set; }

		public StepImport(ImportStep step)
		{
			this.Step = step;
		}

		public override bool Equals(object obj)
		{
			return this.Equals(obj as StepImport);
		}

		public bool Equals(StepImport other)
		{
			// The null-conditional turns a null other into a null right-hand operand.
			return this.Step == other?.Step;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}
}
