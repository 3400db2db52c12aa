using System.Drawing;

using Newtonsoft.Json;

namespace Dorrilia.Integrations.Connection.Models.Legacy
{
    /// <summary>
    /// DO NOT change this class without creating a new version
    /// This is a legacy snapshot of the <see cref="SheetMetadata" /> interface which we used to serialize it until V1.0
    /// </summary>
    public class SheetMetadata_Legacy
    {
        /// <summary>
        /// Gets or sets the color of the sheet tab visible in Excel
        /// </summary>
        [JsonProperty(PropertyName = "SheetTabColor")]
        public Color SheetTabColor { get; set; }

        /// <summary>
        /// Gets or sets the sheet tab prefix for this connection
        /// </summary>
        [JsonProperty(PropertyName = "SheetTabPrefix")]
        public string SheetTabPrefix { get; set; }
    }
}
