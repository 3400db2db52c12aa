using Newtonsoft.Json;

namespace Dorrilia.Integrations.Common.Settings.Classes
{
    /// <summary>
    /// This class contains the information that returns from the feature toggle api
    /// </summary>
    public class FeatureServiceResponseData
    {
        /// <summary>
        /// Gets or sets the feature name.
        /// </summary>
        /// <value>
        /// The feature name.
        /// </value>
        [JsonProperty("name")]
        public string Name { get; set; }
        /// <summary>
        /// Gets or sets the type of the feature.
        /// </summary>
        /// <value>
        /// The type of the feature.
        /// </value>
        [JsonProperty("type")]
        public string Type { get; set; }
        /// <summary>
        /// Gets or sets the feature value.
        /// </summary>
        /// <value>
        /// The feature value.
        /// </value>
        [JsonProperty("value")]
        public string Value { get; set; }
    }
}
