/*
 * Holds the fields of an older connection as deserialized, so that ConnectionConverter can turn
 * them into a QueryConnection.
 */
using System;
using System.Collections.Generic;

namespace Dorrilia.Plugins.Business.LegacyConnection
{
    /// <summary>
    /// We use this only to deserialize old connections for further converting
    /// </summary>
    [Obsolete("We use this only to deserialize old connections for further converting")]
    public class ConnectionModel30
    {
        /// <summary>
        /// Must be a valid GUID string, because the converter parses it with Guid.Parse.
        /// </summary>
        public string Id { get; set; }
        public string Name { get; set; }
        public System.Guid WorkspaceId { get; set; }
        public System.Guid ModelId { get; set; }
        public long ModuleId { get; set; }
        public List<long> RowDimensionIds { get; set; }
        public List<long> ColumnDimensionIds { get; set; }
        public List<long> PageDimensionIds { get; set; }
        /// <summary>
        /// Keyed by dimension ID. The converter reads both row and column members from this
        /// dictionary, and page members from the one below, which holds one member per dimension.
        /// </summary>
        public IDictionary<long, List<long>> SelectedMemberIdsByDimensionId { get; set; }
        public IDictionary<long, long> SelectedPagesMemberIdsByDimensionId { get; set; }
        public List<string> StartingCell { get; set; }
        public string ServerUrl { get; set; }
    }
}
