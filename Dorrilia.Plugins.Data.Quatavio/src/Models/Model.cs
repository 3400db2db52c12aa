using System;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

namespace Dorrilia.Plugins.Data.Quatavio.Models
{
    /// <inheritdoc />
    [ExcludeFromCodeCoverage]
    public class Model : Dorrilia.Plugins.Data.Models.Model
    {
        /// <inheritdoc />
        [JsonProperty("id")]
        public override Guid ID { get => base.ID; set => base.ID = value; }

        /// <inheritdoc />
        [JsonProperty("name")]
        public override string Name { get => base.Name; set => base.Name = value; }

        /// <inheritdoc />
        [JsonProperty("version")]
        public override string Version { get => base.Version; set => base.Version = value; }
    }
}
