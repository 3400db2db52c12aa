using System.Drawing;

using Newtonsoft.Json;

namespace Dorrilia.Integrations.Connection.Models.V1_0
{
    /// <summary>
    /// DO NOT change this class without creating a new version
    /// This is a version 1.0 snapshot of the <see cref="SheetMetadata" /> interface which we used to serialize it V1.0
    /// </summary>
    public class SheetMetadata_V1_0
    {
        /// <summary>
        /// Gets or sets the color of the sheet tab visible in Excel.
        /// </summary>
        [JsonProperty]
        public Color Color { get; set; }

        /// <summary>
        /// Gets or sets the sheet tab prefix for this connection.
        /// </summary>
        [JsonProperty]
        public string SheetTabPrefix { get; set; }
    }
}
