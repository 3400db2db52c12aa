using System;
using System.Diagnostics.CodeAnalysis;
using Dorrilia.Plugins.Data.Quatavio.Serialisation;
using Newtonsoft.Json;

namespace Dorrilia.Plugins.Data.Quatavio.Models
{
    /// <inheritdoc />
    [ExcludeFromCodeCoverage]
    public class AuthenticationToken : Dorrilia.Plugins.Data.Models.AuthenticationToken
    {
        /// <inheritdoc />
        [JsonProperty("tokenId")] public override string ID { get => base.ID; set => base.ID = value; }

        /// <inheritdoc />
        [JsonProperty("tokenValue")]
        public override string Value { get => base.Value; set => base.Value = value; }

        /// <inheritdoc />
        [JsonProperty("expiresAt")]
        [JsonConverter(typeof(UnixTimestampConverter))]
        public override DateTime Expiry { get => base.Expiry; set => base.Expiry = value; }

        /// <inheritdoc />
        [JsonProperty("refreshTokenId")]
        public override string RefreshID { get => base.RefreshID; set => base.RefreshID = value; }
    }
}
