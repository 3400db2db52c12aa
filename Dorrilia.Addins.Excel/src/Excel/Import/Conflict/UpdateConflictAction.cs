/*
 * Action carrying a new list of conflicting ranges, stored exactly as given.
 */
using System.Collections.Generic;
using Dorrilia.Addins.Excel.Import.Utils.Grid.Ranges;
using Dorrilia.Redux;

namespace Dorrilia.Addins.Excel.Import.Conflict
{
	public class UpdateConflictAction : IAction
	{
		public List<RangeProperty> Conflicts { get; }

		public UpdateConflictAction(List<RangeProperty> conflicts)
		{
			this.Conflicts = conflicts;
		}

		public override bool Equals(object obj)
		{
			return this.Equals(obj as UpdateConflictAction);
		}

		public bool Equals(UpdateConflictAction other)
		{
			if (other == null)
			{
				return false;
			}

			// List<T> does not override Equals, so this second test is also a reference check; two
			// actions match only when they share one list instance or both hold null.
			return this.Conflicts == other.Conflicts || (this.Conflicts != null
			                                             && this.Conflicts.Equals(other.Conflicts));
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}
}
