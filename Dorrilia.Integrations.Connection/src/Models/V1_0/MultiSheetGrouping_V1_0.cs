using System;

using Newtonsoft.Json;

namespace Dorrilia.Integrations.Connection.Models.V1_0
{
    /// <summary>
    /// DO NOT change this class without creating a new version
    /// This is a version 1.0 snapshot of the MultiSheetGrouping class which we used to serialize it V1.0
    /// </summary>
    public class MultiSheetGrouping_V1_0
    {
        /// <summary>
        /// Unlike the legacy grouping, there is no Name here, so names in legacy groups are not
        /// carried into V1.0.
        /// </summary>
        [JsonProperty]
        public Guid Id { get; set; }

        [JsonProperty]
        public bool IsSync { get; set; }
    }
}
