/*
 * Maps a query status response onto the shared status model by forwarding every property to base.
 * The class-level JsonPathConverter is what lets dotted names reach nested values, since plain
 * Newtonsoft JsonProperty names are matched literally.
 */
using System.Diagnostics.CodeAnalysis;
using Dorrilia.Plugins.Data.Quatavio.Serialisation;
using Dorrilia.Plugins.Data.Models;
using Newtonsoft.Json;

namespace Dorrilia.Plugins.Data.Quatavio.Models
{
    [ExcludeFromCodeCoverage]
    [JsonConverter(typeof(JsonPathConverter))]
    public class QueryStatus : Data.Models.QueryStatus
    {
        [JsonProperty("code")]
        public override QueryCode QueryCode
        {
            get => base.QueryCode;
            set => base.QueryCode = value;
        }

        [JsonProperty("resultTotalSize")]
        public override long CellDataCount
        {
            get => base.CellDataCount;
            set => base.CellDataCount = value;
        }

        /// <summary>
        /// The dotted names here and on CellErrorCount depend on JsonPathConverter to read values
        /// from the nested metric object; removing the class attribute would leave both unset.
        /// </summary>
        [JsonProperty("metric.cellCount")]
        public override long CellTotalCount
        {
            get => base.CellTotalCount;
            set => base.CellTotalCount = value;
        }

        [JsonProperty("metric.errorCount")]
        public override long CellErrorCount
        {
            get => base.CellErrorCount;
            set => base.CellErrorCount = value;
        }

        [JsonProperty("formats")]
        public override string[] Messages
        {
            get => base.Messages;
            set => base.Messages = value;
        }
    }
}
