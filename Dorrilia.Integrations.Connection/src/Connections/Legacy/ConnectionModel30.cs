using System;
using System.Collections.Generic;

namespace Dorrilia.Integrations.Connection.Connections.Legacy
{
    /// <summary>
    /// !!!WARNING!!!
    /// DO NOT CHANGE THIS CLASS. WE USE IT ONLY TO DESERIALIZE OLD CONNECTIONS FOR FURTHER CONVERTING
    /// We use this class to read old version 3.0 connections. So it is important not to lose serialization and deserialization
    /// </summary>
    [Obsolete("We use this only to deserialize old connections for further converting")]
    public class ConnectionModel30
    {
        /// <summary>
        /// Property names are the JSON keys of saved 3.0 connections, so renaming one silently
        /// drops that value on read.
        /// </summary>
        public string Id { get; set; }
        public string Name { get; set; }

        public Guid WorkspaceId { get; set; }

        public Guid ModelId { get; set; }

        public long ModuleId { get; set; }

        /// <summary>
        /// Each list holds dimension ids for one axis of the saved grid layout.
        /// </summary>
        public List<long> RowDimensionIds { get; set; }
        public List<long> ColumnDimensionIds { get; set; }
        public List<long> PageDimensionIds { get; set; }

        /// <summary>
        /// Keyed by dimension id; each list holds every member picked in that dimension.
        /// </summary>
        public IDictionary<long, List<long>> SelectedMemberIdsByDimensionId { get; set; }

        /// <summary>
        /// Page dimensions hold exactly one selected member each, so the value is a single id.
        /// </summary>
        public IDictionary<long, long> SelectedPagesMemberIdsByDimensionId { get; set; }

        public List<string> StartingCell { get; set; }

        public string ServerUrl { get; set; }
    }
}
