/*
 * Models a token validation response. The abstract base carries the meta block, status, status
 * message and token. ValidationResult adds the user's identifiers through UserInfo, and
 * SsoValidationResult adds nothing, so it holds only the base members.
 */
using Dorrilia.Plugins.Data.Models;
using Newtonsoft.Json;

namespace Dorrilia.Plugins.Data.Quatavio.Models
{
    /// <summary>
    /// Exposes the user id, user GUID and customer GUID as plain strings for IUserInfo.
    /// </summary>
    internal class UserInfo : IUserInfo
    {
        [JsonProperty("userGuid")]
        public string UserGuid { get; set; }

        [JsonProperty("userId")]
        public string UserId { get; set; }

        [JsonProperty("customerGuid")]
        public string CustomerGuid { get; set; }
    }

    internal class ValidationResult : ValidationResultBase
    {
        [JsonProperty("userInfo")]
        public UserInfo UserInfo { get; set; }
    }

    internal class SsoValidationResult : ValidationResultBase
    {
    }

    internal abstract class ValidationResultBase
    {
        [JsonProperty("meta")]
        public ValidationMeta ValidationMeta { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("statusMessage")]
        public string StatusMessage { get; set; }

        [JsonProperty("tokenInfo")]
        public AuthenticationToken TokenInfo { get; set; }
    }

}
