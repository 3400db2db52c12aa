using Newtonsoft.Json;

namespace Dorrilia.Plugins.Data.Quatavio.Models
{
    /// <inheritdoc/>
    public class DataCenter : Dorrilia.Plugins.Data.Models.DataCenter
    {
        /// <inheritdoc />
        [JsonProperty("name")] public override string Name { get => base.Name; set => base.Name = value; }

        /// <inheritdoc />
        [JsonProperty("serviceBaseUrl")] public override string Url { get => base.Url; set => base.Url = value; }
    }
}
