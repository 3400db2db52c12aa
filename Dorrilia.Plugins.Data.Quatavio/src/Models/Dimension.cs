using System.Diagnostics.CodeAnalysis;
using Dorrilia.Plugins.Data.Quatavio.Serialisation;
using Newtonsoft.Json;

namespace Dorrilia.Plugins.Data.Quatavio.Models
{
    /// <inheritdoc />
    [ExcludeFromCodeCoverage]
    public class Dimension : Dorrilia.Plugins.Data.Models.Dimension
    {
        /// <inheritdoc />
        [JsonProperty("id")] public override long ID { get => base.ID; set => base.ID = value; }

        /// <inheritdoc />
        [JsonProperty("name")]
        public override string Name { get => base.Name; set => base.Name = value; }

        /// <inheritdoc />
        [JsonProperty("version")]
        public override System.Guid Version { get => base.Version; set => base.Version = value; }

        /// <inheritdoc />
        [JsonProperty("type")] public override string Type { get => base.Type; set => base.Type = value; }

        /// <inheritdoc />
        [JsonProperty("size")]
        public override int MemberCount { get => base.MemberCount; set => base.MemberCount = value; }
    }
}
