using System;

using Newtonsoft.Json;

namespace Dorrilia.Integrations.Connection.Models.Legacy
{
    /// <summary>
    /// DO NOT change this class without creating a new version
    /// This is a legacy snapshot of the MultiSheetGrouping class which we used to serialize it until V1.0
    /// </summary>
    public class MultiSheetGrouping_Legacy
    {
        [JsonProperty]
        public Guid Id { get; set; }

        /// <summary>
        /// Name exists only in the legacy format.
        /// </summary>
        [JsonProperty]
        public string Name { get; set; }

        [JsonProperty]
        public bool IsSync { get; set; }
    }
}
