using System.Diagnostics.CodeAnalysis;
using Dorrilia.Plugins.Data.Quatavio.Serialisation;
using Newtonsoft.Json;

namespace Dorrilia.Plugins.Data.Quatavio.Models
{
    /// <inheritdoc />
    [ExcludeFromCodeCoverage]
    public class DimensionMember : Dorrilia.Plugins.Data.Models.DimensionMember
    {
        /// <inheritdoc />
        [JsonProperty("id")]
        public override long ID { get => base.ID; set => base.ID = value; }

        /// <inheritdoc />
        [JsonProperty("name")]
        public override string Name { get => base.Name; set => base.Name = value; }

        /// <inheritdoc />
        [JsonProperty("parent")]
        public override long? ParentID { get => base.ParentID; set => base.ParentID = value; }

        /// <inheritdoc />
        [JsonProperty("label")]
        public override string Label { get => base.Label; set => base.Label = value; }

        /// <inheritdoc />
        [JsonProperty("ordinal")]
        public override int Ordinal { get => base.Ordinal; set => base.Ordinal = value; }

        /// <inheritdoc />
        [JsonProperty("depth")]
        public override int Depth { get => base.Depth; set => base.Depth = value; }

        /// <inheritdoc />
        [JsonProperty("aggregate")]
        public override bool IsAggregate { get => base.IsAggregate; set => base.IsAggregate = value; }

        /// <inheritdoc />
        [JsonProperty("leaf")]
        public override bool IsLeaf { get => base.IsLeaf; set => base.IsLeaf = value; }
    }
}
