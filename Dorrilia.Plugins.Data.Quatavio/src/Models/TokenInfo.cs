/*
 * Holds token fields that Newtonsoft.Json maps to and from the camelCase JSON keys named in each
 * attribute.
 */
using Newtonsoft.Json;

namespace Dorrilia.Plugins.Data.Quatavio.Models {
    public class TokenInfo {
        [JsonProperty("expiresAt")]
        public long ExpiresAt { get; set; }

        [JsonProperty("tokenId")]
        public string TokenId { get; set; }

        [JsonProperty("refreshTokenId")]
        public string RefreshTokenId { get; set; }
    }
}
