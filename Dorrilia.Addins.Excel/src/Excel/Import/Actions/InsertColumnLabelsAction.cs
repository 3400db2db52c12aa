/*
 * Action carrying column labels to insert, built the same way as the row-label actions; two
 * instances are equal when their lists hold equal elements in the same order.
 */
using System.Collections.Generic;
using System.Linq;
using Dorrilia.Addins.Excel.Import.Utils;
using Dorrilia.Redux;

namespace Dorrilia.Addins.Excel.Import.Actions
{
	public class InsertColumnLabelsAction : IAction
	{
		public List<MemberHashedValuesEnumerable> ColumnLabels { get; set; }

		public InsertColumnLabelsAction(List<MemberHashedValuesEnumerable> columnLabels)
		{
			this.ColumnLabels = columnLabels;
		}

		public override bool Equals(object obj)
		{
			return this.Equals(obj as InsertColumnLabelsAction);
		}

		public bool Equals(InsertColumnLabelsAction other)
		{
			if (other == null)
			{
				return false;
			}

			// SequenceEqual walks both lists pairwise and stops at the first unequal element or
			// length mismatch.
			return this.ColumnLabels != null && this.ColumnLabels.SequenceEqual(other.ColumnLabels);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}
}
