/*
 * Records one cell's change: its position, dimension member hash, old and new values, new formula,
 * a byte type id and an optional line item id. The old and new values and the position stay
 * settable after construction, while the formula, hash and line item id are fixed.
 */
using Dorrilia.CoreLib.Hashing;
using Dorrilia.CoreLib.Maths2d;
using Dorrilia.Spreadsheet.Interfaces;

namespace Dorrilia.Spreadsheet.Models
{
	public class CellValueChange : ICellValueChange
	{
		public byte TypeId;

		public virtual object OldValue { get; set; }
		public virtual object NewValue { get; set; }
		public object NewFormula { get; }
		public virtual SeedFactorHash<long> DimensionMembersIds { get; }
		public ImmutableVector Position { get; set; }
		public long? LineItemId { get; }

		public CellValueChange(ImmutableVector position,
			SeedFactorHash<long> dimensionMembersIds,
			object oldValue,
			object newValue,
			object newFormula,
			byte typeId,
			long? lineItemId)
		{
			Position = position;
			DimensionMembersIds = dimensionMembersIds;
			OldValue = oldValue;
			NewValue = newValue;
			NewFormula = newFormula;
			TypeId = typeId;
			LineItemId = lineItemId;
		}
	}
}
