using System.Diagnostics.CodeAnalysis;
using Dorrilia.Plugins.Data.Quatavio.Serialisation;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Data.Models.Formatting;
using Dorrilia.Plugins.Data.Models.Formatting.Number;
using Newtonsoft.Json;

namespace Dorrilia.Plugins.Data.Quatavio.Models
{
    /// <inheritdoc />
    [ExcludeFromCodeCoverage]
    public class LineItem : Dorrilia.Plugins.Data.Models.LineItem
    {
        /// <inheritdoc />
        [JsonProperty("id")] public override long ID { get => base.ID; set => base.ID = value; }

        /// <inheritdoc />
        [JsonProperty("name")]
        public override string Name { get => base.Name; set => base.Name = value; }

        /// <inheritdoc />
        [JsonProperty("parent")]
        public override long? ParentID { get => base.ParentID; set => base.ParentID = value; }

        /// <inheritdoc />
        [JsonProperty("cellCount")]
        public override long CellCount { get => base.CellCount; set => base.CellCount = value; }

        /// <inheritdoc />
        [JsonProperty("dimensions")]
        [JsonConverter(typeof(ChangeTypeConverter), typeof(DimensionInfo[]))]
        public override Dorrilia.Plugins.Data.Models.DimensionInfo[] DimensionInfos { get => base.DimensionInfos; set => base.DimensionInfos = value; }

        /// <inheritdoc />
        [JsonProperty("format")]
        [JsonConverter(typeof(ChangeTypeConverter), typeof(LineItemFormat))]
        public override Dorrilia.Plugins.Data.Models.LineItemFormat Format { get => base.Format; set => base.Format = value; }

        /// <inheritdoc />
        [JsonProperty("style")]
        public override Dorrilia.Plugins.Data.Models.Style? Style { get => base.Style; set => base.Style = value; }
    }
}
