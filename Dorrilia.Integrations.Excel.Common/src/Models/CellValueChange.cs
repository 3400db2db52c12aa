/*
 * Plain data model for ICellValueChange whose constructor fills every member, adding dimension
 * member ids, a byte type id and an optional line item id.
 */
using Dorrilia.CoreLib.Hashing;
using Dorrilia.CoreLib.Maths2d;

using Dorrilia.Integrations.Excel.Common.Interfaces;

namespace Dorrilia.Integrations.Excel.Common.Models
{
    public class CellValueChange : ICellValueChange
    {
        public byte TypeId;

        public virtual object OldValue { get; set; }
        public virtual object NewValue { get; set; }
        /// <summary>
        /// Get-only, so the formula can be set only through the constructor.
        /// </summary>
        public object NewFormula { get; }
        public virtual SeedFactorHash<long> DimensionMembersIds { get; }
        /// <summary>
        /// Has a public setter here, although IHasPosition only requires a getter.
        /// </summary>
        public ImmutableVector Position { get; set; }

        public long? LineItemId { get; }

        public CellValueChange(ImmutableVector position, SeedFactorHash<long> dimensionMembersIds, object oldValue, object newValue, object newFormula, byte typeId, long? lineItemId)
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
