/*
 * Action carrying the row labels to insert; equality is value-based over the list contents, the
 * same comparison DeleteRowLabelsAction uses.
 */
using System.Collections.Generic;
using System.Linq;
using Dorrilia.Addins.Excel.Import.Utils;
using Dorrilia.Redux;

namespace Dorrilia.Addins.Excel.Import.Actions
{
	public class InsertRowLabelsAction : IAction
	{
		public List<MemberHashedValuesEnumerable> RowLabels { get; set; }

		public InsertRowLabelsAction(List<MemberHashedValuesEnumerable> rowLabels)
		{
			this.RowLabels = rowLabels;
		}

		public override bool Equals(object obj)
		{
			return this.Equals(obj as InsertRowLabelsAction);
		}

		public bool Equals(InsertRowLabelsAction other)
		{
			if (other == null)
			{
				return false;
			}

			// Two actions built from separate lists that hold the same labels in the same order
			// compare equal.
			return this.RowLabels != null && this.RowLabels.SequenceEqual(other.RowLabels);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}
}
