/*
 * Holds the token fields of the parsed JSON; TokenParser copies TokenValue and RefreshTokenId into
 * ClientToken.
 */
namespace Dorrilia.Authentication.TokenModel
{
    public class TokenInfo
    {
        public string TokenId { get; set; }

        public string TokenValue { get; set; }

        public long ExpiresAt { get; set; }

        public string RefreshTokenId { get; set; }
    }
}
