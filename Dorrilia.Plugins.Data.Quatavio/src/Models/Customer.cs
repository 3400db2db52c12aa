using System.Diagnostics.CodeAnalysis;
using Dorrilia.Plugins.Data.Quatavio.Serialisation;
using Newtonsoft.Json;

namespace Dorrilia.Plugins.Data.Quatavio.Models
{
    /// <inheritdoc />
    [ExcludeFromCodeCoverage]
    public class Customer : Dorrilia.Plugins.Data.Models.Customer
    {
        /// <inheritdoc />
        [JsonProperty("id")] public override string ID { get => base.ID; set => base.ID = value; }

        /// <inheritdoc />
        [JsonProperty("name")]
        public override string Name { get => base.Name; set => base.Name = value; }
    }
}
