/*
 * Gives the shared cell-error model the JSON names used by this service's payload. Each property
 * is overridden only to attach a JsonProperty name, and the value stays in the base class.
 */
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Data.Models.Formatting;
using Newtonsoft.Json;

namespace Dorrilia.Plugins.Data.Quatavio.Models
{
    public class CellError : Data.Models.CellError
    {
        [JsonProperty("code")]
        public override CellMutationErrorCode Code { get => base.Code; set => base.Code = value; }

        /// <summary>
        /// The error text is read from the payload's "type" key, not from a message key.
        /// </summary>
        [JsonProperty("type")]
        public override string ErrorText { get => base.ErrorText; set => base.ErrorText = value; }


        [JsonProperty("tuple")]
        public override long[] DimensionMembers { get => base.DimensionMembers; set => base.DimensionMembers = value; }


        [JsonProperty("value")]
        public override object Value { get => base.Value; set => base.Value = value; }

        [JsonProperty("dataType")]
        public override DataType? DataType { get => base.DataType; set => base.DataType = value; }
    }

}
