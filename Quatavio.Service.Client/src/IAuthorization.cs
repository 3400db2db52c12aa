/*
 * Shapes for reading an authorization reply with Newtonsoft.Json. The outer object holds status
 * text plus a metadata block read from the "meta" key and token details read from "tokenInfo"; the
 * remaining properties bind by their own names.
 */
using Newtonsoft.Json;

namespace Quatavio.Service.Client
{
    public class DorriliaAuthorization
    {
        [JsonProperty("meta")]
        public AuthMetadata AuthorizationMetadata { get; set; }
        public string Status { get; set; }
        public string StatusMessage { get; set; }
        [JsonProperty("tokenInfo")]
        public AuthTokenInfo AuthTokenInfo { get; set; }

        public DorriliaAuthorization() { }

    }

    public class AuthTokenInfo
    {
        public string TokenId { get; set; }
        public string TokenValue { get; set; }
        /// <summary>
        /// Kept as a raw count; nothing here converts it to a time.
        /// </summary>
        public long ExpiresAt { get; set; }
        public string RefreshTokenId { get; set; }
        public AuthTokenInfo() { }
    }

    public class AuthMetadata
    {
        public string ValidationUrl { get; set; }

        public AuthMetadata() { }
    }
}
