/*
 * Holds the token data that TokenParser builds and that TokenSerialiser writes to and reads from a
 * JSON file.
 */
namespace Dorrilia.Authentication.TokenModel
{
    public class ClientToken
    {
        public string RefreshToken { get; set; }

        public string ValidationUrl { get; set; }

        public string Token { get; set; }

        public string ServerId { get; set; }
    }
}
