/*
 * Maps the JSON inside the pre element, which TokenParser deserializes with Newtonsoft.Json.
 */
namespace Dorrilia.Authentication.TokenModel
{
    public class RawToken
    {
        public Meta Meta { get; set; }

        public string Status { get; set; }

        public string StatusMessage { get; set; }

        public TokenInfo TokenInfo { get; set; }
    }
}
