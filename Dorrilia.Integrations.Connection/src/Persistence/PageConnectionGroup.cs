/*
 * Grouping keyed by a page dimension id whose elements are member tuples, also holding the
 * dimension name and the selected member's id and name.
 */
namespace Dorrilia.Integrations.Connection.Persistence
{
    using System.Collections.Generic;
    using System.Linq;
    using CoreLib;
    using JetBrains.Annotations;

    public class PageConnectionGroup : Grouping<long, (long MemberId, bool IsSelected, int? TableId, long? ParentId)>
    {
        public PageConnectionGroup([Positive] long dimensionId, string dimensionName, long selectedMemberId, string selectedMemberName, IEnumerable<(long MemberId, bool IsSelected, int? TableId, long? ParentId)> memberInfo) : base(dimensionId, memberInfo)
        {
            DimensionName = dimensionName;
            SelectedMemberId = selectedMemberId;
            SelectedMemberName = selectedMemberName;
        }

        public virtual string DimensionName { get; set; }

        public virtual long SelectedMemberId { get; set; }

        public virtual string SelectedMemberName { get; set; }

        /// <summary>
        /// Always false here; being virtual, a derived type can report otherwise.
        /// </summary>
        public virtual bool IsComplete => false;

        /// <summary>
        /// Counts by enumerating the elements, e.g. key 12 with one member prints "PageDimData:12
        /// (1)".
        /// </summary>
        public override string ToString() => $"PageDimData:{Key} ({this.Count()})";
    }
}
