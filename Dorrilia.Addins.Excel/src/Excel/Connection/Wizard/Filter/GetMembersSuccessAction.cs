namespace Dorrilia.Addins.Excel.Connection.Wizard.Filter
{
    // Third party
    using System.Collections.Generic;

    // Dorrilia Modules
    using Quatavio.Service.Client.BModel;
    using global::Dorrilia.Addins.Excel.Connection.Wizard.Filter.Actions;

    /// <summary>
    /// Filter action carrying the members loaded for one dimension.
    /// </summary>
    public class GetMembersSuccessAction : IFilterAction
    {
        /// <summary>
        ///     Gets the Dimension Id, from which these members belong to.
        /// </summary>
        public long DimensionId { get; private set; }

        /// <summary>
        ///     Gets the list of members from the dimension.
        /// </summary>
        public List<DimensionMember> Members { get; private set; }

        public GetMembersSuccessAction(long dimensionId,
                                       List<DimensionMember> members)
        {
            this.DimensionId = dimensionId;
            this.Members = members;
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as GetMembersSuccessAction);
        }

        public bool Equals(GetMembersSuccessAction other)
        {
            if (other == null)
            {
                return false;
            }

            // List<T>.Equals compares references, so two actions whose member lists hold the same
            // items in separate lists are not equal.
            return (this.DimensionId == other.DimensionId) &&
                   (this.Members == other.Members || (this.Members != null && this.Members.Equals(other.Members)));
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

    }  // public class GetMembersSuccessAction : IFilterAction
}
