/*
 * Describes one change to a connection as an immutable record whose properties are set only
 * through four chained constructors, each adding fields on top of the connection ID and change
 * type. Fields that a constructor does not set keep their defaults: zero IDs, empty names, a
 * ListIndex of -1 and a null MemberIds. ToString relies on those defaults to decide which parts to
 * print.
 */
namespace Dorrilia.Integrations.Connection
{
    using System;
    using System.Text;

    using Dorrilia.CoreLib;
    using Dorrilia.CoreLib.Hashing;
    using Dorrilia.CoreLib.Linq;
    using Dorrilia.Plugins.Data.Models;

    public class ConnectionChange
    {
        public Guid ConnectionID { get; private set; } = Guid.Empty;
        public ChangeType Change { get; private set; }
        public long PivotableID { get; private set; }
        public string PivotableName { get; private set; } = string.Empty;
        public long MemberID { get; private set; }
        public string MemberName { get; private set; } = string.Empty;
        public IPivotable Dimension { get; private set; }
        public IDimensionMetaData Member { get; private set; }
        /// <summary>
        /// -1 marks a change not built by the index constructor, which is the only one that assigns
        /// it.
        /// </summary>
        public int ListIndex { get; private set; } = -1;
        public SeedFactorHash<long> MemberIds { get; private set; }

        public ConnectionChange(Guid connectionID, ChangeType change)
        {
            this.ConnectionID = connectionID;
            this.Change = change;
        }

        public ConnectionChange(Guid connectionID, ChangeType change, long pivotableID, string pivotableName) : this(connectionID, change)
        {
            this.PivotableID = pivotableID;
            this.PivotableName = pivotableName;
        }

        public ConnectionChange(Guid connectionID, ChangeType change, long pivotableID, string pivotableName, long memberID, IDimensionMetaData member)
            : this(connectionID, change, pivotableID, pivotableName)
        {
            this.MemberID = memberID;
            this.Member = member;
            // The conditional binds looser than ??, so a non-null member gives its Label, or its
            // Name when Label is null, and a null member gives an empty string.
            this.MemberName = member == null ? string.Empty : member.Label ?? member.Name;
        }

        public ConnectionChange(Guid connectionID, ChangeType change, int index, long[] memberIds) : this(connectionID, change)
        {
            this.ListIndex = index;
            // A null array leaves MemberIds null, which makes ToString skip the ID list.
            this.MemberIds = memberIds == null ? null : new SeedFactorHash<long>(memberIds, true, 1009, 7919);
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append(this.Change.ToStringValue(":"));

            // Zero counts as unset here, so an ID of 0 is never printed. For example, PivotableID
            // 12 and MemberID 40 yield the change text followed by " - 12 - 40".
            if (this.PivotableID != 0)
            {
                sb.Append($" - {this.PivotableID}");
            }

            if (this.MemberIds != null)
            {
                sb.Append($" - {this.MemberIds.Set.ToStringValue(",")}");
            }

            if (this.MemberID != 0)
            {
                sb.Append($" - {this.MemberID}");
            }

            return sb.ToString();
        }
    }
}
