using System;

using Newtonsoft.Json;

namespace Dorrilia.Integrations.Connection.Models.Legacy
{
    /// <summary>
    /// DO NOT change this class without creating a new version
    /// This is a legacy snapshot of the WorkbookSettings class which we used to serialize it until V1.0
    /// </summary>
    [Serializable]
    public class WorkbookSettings_Legacy
    {
        /// <summary>
        /// The legacy and V1.0 settings carry the same five flags under the same JSON keys.
        /// </summary>
        [JsonProperty]
        public bool PreserveExcelFormulas { get; set; }

        [JsonProperty]
        public bool PreserveExcelFormatting { get; set; }

        [JsonProperty]
        public bool ApplyDorriliaStyling { get; set; }

        [JsonProperty]
        public bool DisplayConnectionDetails { get; set; }

        [JsonProperty]
        public bool InsertNewMembersOnRefresh { get; set; }
    }
}
