using System;
using System.Collections.Generic;
using System.Linq;

using Dorrilia.Integrations.Connection.Interfaces;
using Dorrilia.Integrations.Connection.Persistence;

using Newtonsoft.Json;

namespace Dorrilia.Integrations.Connection.Models.Legacy
{
    /// <summary>
    /// DO NOT change this class without creating a new version
    /// This is a legacy snapshot of the DorriliaConnectionData class which we used to serialize it until V1.0
    /// </summary>
    public class DorriliaConnectionData_Legacy
    {
        /// <summary>
        /// Gets or sets the view version.
        /// </summary>
        [JsonProperty("ViewVersion")]
        public string ViewVersion { get; set; }

        /// <summary>
        /// Gets or sets the column version.
        /// </summary>
        [JsonProperty("ColumnVersion")]
        public string ColumnVersion { get; set; }

        /// <summary>
        /// Gets or sets the row version.
        /// </summary>
        [JsonProperty("RowVersion")]
        public string RowVersion { get; set; }

        /// <summary>
        /// Gets or sets the page version.
        /// </summary>
        [JsonProperty("PageVersion")]
        public string PageVersion { get; set; }

        /// <summary>
        /// Gets or sets the JustRemapped flag that indicates whether the connection
        /// was just remapped.
        /// </summary>
        [JsonProperty("JustRemapped")]
        public bool JustRemapped { get; set; }

        /// <summary>
        /// Gets or sets the ID of the Dorrilia connection.
        /// </summary>
        [JsonProperty("ID")]
        public virtual Guid ID { get; set; }

        /// <summary>
        /// Gets or sets the workspace ID.
        /// </summary>
        [JsonProperty("WorkspaceID")]
        public Guid WorkspaceID { get; set; }

        /// <summary>
        /// Gets or sets the model ID.
        /// </summary>
        [JsonProperty("ModelID")]
        public Guid ModelID { get; set; }

        /// <summary>
        /// Gets or sets the view (module) ID.
        /// </summary>
        [JsonProperty("ViewID")]
        public long ViewID { get; set; }

        /// <summary>
        /// Gets or sets the view (module) name.
        /// </summary>
        [JsonProperty("ViewName")]
        public string ViewName { get; set; }

        /// <summary>
        /// Gets or sets the plugin version.
        /// </summary>
        [JsonProperty("Version")]
        public string Version { get; set; }

        /// <summary>
        /// Gets or sets the row region that we use to read and manage line item subsets
        /// </summary>
        [JsonProperty("QueryRowData")]
        public IEnumerable<IGrouping<long, (long memberId, bool isInBothDimensions, int? dimensionId, long? parentId)>> PersistentRowData { get; set; }

        /// <summary>
        /// Gets or sets the column region that we use to read and manage version/time subsets
        /// </summary>
        [JsonProperty("QueryColumnData")]
        public IEnumerable<IGrouping<long, (long memberId, bool isInBothDimensions, int? dimensionId, long? parentId)>> PersistentColumnData { get; set; }

        /// <summary>
        /// Gets or sets the page region that we use to read and manage dimension/subset selections for each page dimension
        /// </summary>
        [JsonProperty("QueryPageData")]
        public IEnumerable<PageConnectionGroup> PersistentPageData { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the connection has been converted.
        /// </summary>
        [JsonProperty("ConvertedFromLegacy")]
        public KeyValuePair<bool, KeyValuePair<DateTime?, bool>> ConvertedFromLegacy { get; set; }

        /// <summary>
        /// Gets or sets the connection history.
        /// </summary>
        [JsonProperty("ConnectionHistory")]
        public List<ConnectionHistoryEntry> ConnectionHistory { get; set; }

        /// <summary>
        /// Serialized under the short key "QUATAVIO" rather than the property name, and "unknown" when
        /// that key is absent.
        /// </summary>
        [Obsolete]
        [JsonProperty("QUATAVIO")]
        public string QUATAVIOHash { get; set; } = "unknown";

        /// <summary>
        /// Gets or sets the LastRefreshed property.
        /// </summary>
        [JsonProperty("LastRefreshed")]
        public DateTime LastRefreshed { get; set; } = DateTime.MinValue;

        /// <summary>
        /// Gets or sets the workspace name.
        /// </summary>
        [JsonProperty("WorkSpaceName")]
        public string WorkSpaceName { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the model name (that this connection subset was imported from).
        /// </summary>
        [JsonProperty("ModelName")]
        public string ModelName { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the module ID.
        /// </summary>
        [JsonProperty("ModuleID")]
        public long ModuleID { get; set; } = -1;

        /// <summary>
        /// Gets or sets the module (view) name.
        /// </summary>
        [JsonProperty("ModuleName")]
        public string ModuleName { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets a value indicating whether the connection is writable i.e. whether
        /// values in Excel can be submitted to Dorrilia.
        /// </summary>
        [JsonProperty("IsWritable")]
        public virtual bool IsWritable { get; set; }

        /// <summary>
        /// Gets or sets the GroupId.
        /// </summary>
        [JsonProperty("GroupId")]
        public virtual Guid? GroupId { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the connection is a part of a multi-sheet connection
        /// </summary>
        [JsonProperty("IsMultiSheet")]
        public bool IsMultiSheet { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this multi sheet connection is marked to synchronize
        /// multi-valued dimensions on other sheets when this one is modified
        /// </summary>
        [JsonProperty("IsGroupSynchronized")]
        public bool IsGroupSynchronized { get; set; }
    }
}
