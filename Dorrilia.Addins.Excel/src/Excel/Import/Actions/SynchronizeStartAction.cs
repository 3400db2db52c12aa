/*
 * Action that starts synchronization, flagged by whether it covers all connections; equality
 * compares only that flag.
 */
using Dorrilia.Redux;

namespace Dorrilia.Addins.Excel.Import.Actions
{
	public class SynchronizeStartAction : IAction
	{
		public bool AllConnections { get; }

		public SynchronizeStartAction(bool all)
		{
			this.AllConnections = all;
		}

		public override bool Equals(object obj)
		{
			return this.Equals(obj as SynchronizeStartAction);
		}

		public bool Equals(SynchronizeStartAction other)
		{
			// Two start actions match when both flags are true or both are false.
			return other != null && this.AllConnections == other.AllConnections;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}
}
