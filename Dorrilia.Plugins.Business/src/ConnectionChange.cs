/*
 * Records one change to a connection: the connection id and change type, plus, depending on the
 * constructor used, a pivotable, a single member, or a list index with a set of member ids. The
 * constructors chain so that the id and change type are always set first and each longer form adds
 * its own fields. ToString builds a short description from whichever of these parts are set.
 */
using System;
using System.Text;
using Dorrilia.CoreLib;
using Dorrilia.CoreLib.Hashing;
using Dorrilia.CoreLib.Linq;
using Dorrilia.Plugins.Data.Models;

namespace Dorrilia.Plugins.Business
{
    public class ConnectionChange
    {
        public Guid ConnectionID { get; private set; } = Guid.Empty;
        public ChangeType Change { get; private set; }
        public long PivotableID { get; private set; }
        public string PivotableName { get; private set; } = string.Empty;
        public long MemberID { get; private set; }
        public IPivotable Dimension { get; private set; }
        public IDimensionMetaData Member { get; private set; }
        public string MemberName { get; private set; } = string.Empty;
        /// <summary>
        /// Only the index-and-member-ids constructor sets this, so -1 marks a change that carries
        /// no list position.
        /// </summary>
        public int ListIndex { get; private set; } = -1;
        private DimensionAxis row;
        private long index;
        private long[] memberIds;

        public SeedFactorHash<long> MemberIds { get; private set; }
        
        public ConnectionChange(Guid connectionID, ChangeType change)
        {
            ConnectionID = connectionID;
            Change = change;
        }
        public ConnectionChange(Guid connectionID, ChangeType change, long pivotableID, string pivotableName) : this(connectionID, change)
        {
            PivotableID = pivotableID;
            PivotableName = pivotableName;
        }
        public ConnectionChange(Guid connectionID, ChangeType change, long pivotableID, string pivotableName, long memberID, IDimensionMetaData member) :
            this(connectionID, change, pivotableID, pivotableName)
        {
            MemberID = memberID;
            Member = member;
            // A null member gives an empty name; otherwise Label is used and Name is the fallback
            // only when Label is null.
            MemberName = member == null ? string.Empty : member.Label ?? member.Name;
        }
        public ConnectionChange(Guid connectionID, ChangeType change, int index, long[] memberIds) :
            this(connectionID, change)
        {
            ListIndex = index;
            // A null array leaves MemberIds null, which ToString uses to skip the member list.
            MemberIds = memberIds == null ? null : new SeedFactorHash<long>(memberIds, true, 1009, 7919);
        }

        /// <summary>
        /// Zero ids and a null member set are left out, so a change with PivotableID 12 and
        /// MemberID 0 shows as the change text followed by " - 12".
        /// </summary>
        public override string ToString()
        {
            var description = new StringBuilder();
            description.Append(Change.ToStringValue(":"));
            if (PivotableID != 0) description.Append($" - {PivotableID}");
            if (MemberIds != null) description.Append($" - {MemberIds.Set.ToStringValue(",")}");
            if (MemberID != 0) description.Append($" - {MemberID}");
            return description.ToString();
        }
    }
}
