/*
 * Holds the list of conflicting ranges; the constructor default leaves it null, and equality
 * handles both null and populated lists.
 */
using System.Collections.Generic;
using System.Linq;
using Dorrilia.Addins.Excel.Import.Utils.Grid.Ranges;

namespace Dorrilia.Addins.Excel.Import.Conflict
{
	public class ConflictState
	{
		public List<RangeProperty> Conflicts { get; }

		public ConflictState(List<RangeProperty> conflicts = null)
		{
			this.Conflicts = conflicts;
		}

		public override bool Equals(object obj)
		{
			return this.Equals(obj as ConflictState);
		}

		public bool Equals(ConflictState other)
		{
			if (other == null)
			{
				return false;
			}

			// Same reference, including both null, matches; otherwise both lists must be non-null
			// and hold equal RangeProperty elements in the same order.
			return this.Conflicts == other.Conflicts || (this.Conflicts != null
			                                             && other.Conflicts != null
			                                             && this.Conflicts.SequenceEqual(other.Conflicts));
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}
}
