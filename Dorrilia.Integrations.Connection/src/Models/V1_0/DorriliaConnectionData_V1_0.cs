/*
 * Json.NET shape of one connection's data at version 1.0. A bare [JsonProperty] writes each member
 * under its own C# name, so renaming a property changes its JSON key. The legacy snapshot instead
 * pins names such as "ID" and "QueryRowData".
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Dorrilia.Integrations.Connection.Interfaces;
using Dorrilia.Integrations.Connection.Persistence;

using Newtonsoft.Json;

namespace Dorrilia.Integrations.Connection.Models.V1_0
{
    /// <summary>
    /// DO NOT change this class without creating a new version
    /// This is a version 1.0 snapshot of the DorriliaConnectionData class which we used to serialize it V1.0
    /// </summary>
    public class DorriliaConnectionData_V1_0
    {
        [JsonProperty]
        public string ViewVersion { get; set; }

        [JsonProperty]
        public string ColumnVersion { get; set; }

        [JsonProperty]
        public string RowVersion { get; set; }

        [JsonProperty]
        public string PageVersion { get; set; }

        [JsonProperty]
        public bool JustRemapped { get; set; }

        [JsonProperty]
        public Guid WorkspaceId { get; set; }

        [JsonProperty]
        public Guid ModelId { get; set; }

        [JsonProperty]
        public long ViewId { get; set; }

        [JsonProperty]
        public string ViewName { get; set; }

        [JsonProperty]
        public string Version { get; set; }

        /// <summary>
        /// IGrouping is an interface that Json.NET cannot instantiate by itself, so reading these
        /// region properties relies on the converters that JsonSettings_V1_0 registers.
        /// </summary>
        [JsonProperty]
        public IEnumerable<IGrouping<long, (long memberId, bool isInBothDimensions, int? dimensionId, long? parentId)>> PersistentRowData { get; set; }

        [JsonProperty]
        public IEnumerable<IGrouping<long, (long memberId, bool isInBothDimensions, int? dimensionId, long? parentId)>> PersistentColumnData { get; set; }

        [JsonProperty]
        public IEnumerable<PageConnectionGroup> PersistentPageData { get; set; }

        /// <summary>
        /// The key is a flag, and the value pairs an optional timestamp with a second flag.
        /// </summary>
        [JsonProperty]
        public KeyValuePair<bool, KeyValuePair<DateTime?, bool>> ConvertedFromLegacy { get; set; }

        [JsonProperty]
        public List<ConnectionHistoryEntry> ConnectionHistory { get; set; }

        /// <summary>
        /// Each new instance starts with a fresh Guid, which the JSON "Id" value replaces when
        /// present. A payload without "Id" therefore gets a different random Id every time it is
        /// read.
        /// </summary>
        [JsonProperty]
        public virtual Guid Id { get; set; } = Guid.NewGuid();

        [Obsolete]
        [JsonProperty]
        public string QUATAVIOHash { get; set; } = "unknown";

        /// <summary>
        /// These initializers act as defaults for keys absent from the JSON: DateTime.MinValue
        /// here, and empty names below.
        /// </summary>
        [JsonProperty]
        public DateTime LastRefreshed { get; set; } = DateTime.MinValue;

        [JsonProperty]
        public string WorkSpaceName { get; set; } = string.Empty;

        [JsonProperty]
        public string ModelName { get; set; } = string.Empty;

        /// <summary>
        /// -1 is kept as ModuleId when the JSON has no "ModuleId" key.
        /// </summary>
        [JsonProperty]
        public long ModuleId { get; set; } = -1;

        [JsonProperty]
        public string ModuleName { get; set; } = string.Empty;

        [JsonProperty]
        public virtual bool IsWritable { get; set; }

        /// <summary>
        /// GroupId is nullable, so a missing or null value leaves it null rather than Guid.Empty.
        /// </summary>
        [JsonProperty]
        public virtual Guid? GroupId { get; set; }

        [JsonProperty]
        public bool IsMultiSheet { get; set; }

        [JsonProperty]
        public bool IsGroupSynchronized { get; set; }
    }
}
