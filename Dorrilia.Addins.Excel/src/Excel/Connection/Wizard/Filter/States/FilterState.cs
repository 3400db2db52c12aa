/*
 * Immutable state of the wizard's filter page, holding members per dimension, the chosen members
 * and a loading flag. The copy constructor derives a new state from a previous one plus a changes
 * object, and IsLoaded is the negation of IsLoading.
 */
using System.Collections.Generic;
using Dorrilia.Addins.Excel.States;
using Quatavio.Service.Client.BModel;

namespace Dorrilia.Addins.Excel.Connection.Wizard.Filter.States
{
    /// <summary>
    /// The filter page: the module's dimensions, the dimensions only line items refer to, their
    /// members and the members chosen, per dimension id.
    /// </summary>
    public class FilterState
    {
        /// <summary>
        /// The three dictionaries are keyed by a dimension's id, which is how SelectPageSelector
        /// looks up SelectedMembersByDimensionId with each row and column Dimension.Id.
        /// </summary>
        public FilterState(List<Dimension> dimensions, List<Dimension> externalDimensions,
            Dictionary<long, List<DimensionMember>> membersByDimensionId, Dictionary<long, List<DimensionMember>> selectedMembersByDimensionId,
            Dictionary<long, List<DimensionMember>> externalMembersByDimensionId, bool isLoading)
        {
            Dimensions = dimensions;
            ExternalDimensions = externalDimensions;
            MembersByDimensionId = membersByDimensionId;
            SelectedMembersByDimensionId = selectedMembersByDimensionId;
            ExternalMembersByDimensionId = externalMembersByDimensionId;
            IsLoading = isLoading;
        }

        /// <summary>
        /// changes may be omitted, which passes null to each pick; previous is read directly and
        /// must not be null.
        /// </summary>
        public FilterState(FilterState previous, object changes = null) : this(
            StateChanges.Pick(changes, nameof(Dimensions), previous.Dimensions),
            StateChanges.Pick(changes, nameof(ExternalDimensions), previous.ExternalDimensions),
            StateChanges.Pick(changes, nameof(MembersByDimensionId), previous.MembersByDimensionId),
            StateChanges.Pick(changes, nameof(SelectedMembersByDimensionId), previous.SelectedMembersByDimensionId),
            StateChanges.Pick(changes, nameof(ExternalMembersByDimensionId), previous.ExternalMembersByDimensionId),
            StateChanges.Pick(changes, nameof(IsLoading), previous.IsLoading))
        {
        }

        public List<Dimension> Dimensions { get; }
        public List<Dimension> ExternalDimensions { get; }
        public Dictionary<long, List<DimensionMember>> MembersByDimensionId { get; }
        /// <summary>
        /// SelectPageSelector multiplies the counts of these lists over the row and column
        /// dimensions, so one chosen list of 3 members and another of 4 give 12 cells.
        /// </summary>
        public Dictionary<long, List<DimensionMember>> SelectedMembersByDimensionId { get; }
        public Dictionary<long, List<DimensionMember>> ExternalMembersByDimensionId { get; }
        public bool IsLoading { get; }
        public bool IsLoaded => !IsLoading;
    }
}
