/*
 * Tests two parsers of authentication replies. One reads the token fields from JSON inside an HTML
 * pre element. The other is a pair of string extensions: one finds a customer cookie in a header,
 * and the other reads the id after the comma in that cookie's decoded value.
 */
using System;
using System.Text;
using Dorrilia.Authentication;
using Xunit;

namespace Dorrilia.UI.Tests
{
    public class AuthenticationTests
    {
        [Fact]
        public void TokenParserReadsTheTokenJsonOfTheSinglePreElement()
        {
            var reply = "<html><body><pre>{\"meta\":{\"validationUrl\":\"https://auth.test/validate\"},\"status\":\"SUCCESS\","
                        + "\"tokenInfo\":{\"tokenId\":\"id-1\",\"tokenValue\":\"value-1\",\"expiresAt\":1,\"refreshTokenId\":\"refresh-1\"}}</pre></body></html>";

            var token = TokenParser.GetToken(reply);

            Assert.Equal("value-1", token.Token);
            Assert.Equal("refresh-1", token.RefreshToken);
            Assert.Equal("https://auth.test/validate", token.ValidationUrl);
            // A second pre element, even one holding empty JSON, makes the reply ambiguous, so the
            // parser is expected to return null.
            Assert.Null(TokenParser.GetToken(reply.Replace("</pre>", "</pre><pre>{}</pre>")));
        }

        [Fact]
        public void HeaderParserFindsTheCustomerCookieAndTheIdAfterTheComma()
        {
            // ExtractId has to Base64-decode this value and take the part after the comma, which
            // gives "42".
            var encoded = Convert.ToBase64String(Encoding.UTF8.GetBytes("tenant,42"));

            var token = $"path=/; AP_CUST_ID=\"{encoded}\"; secure".ExtractToken();

            Assert.Equal(encoded, token);
            Assert.Equal("42", token.ExtractId());
            // The expected result when the cookie is missing is an empty string, not null.
            Assert.Equal(string.Empty, "path=/; secure".ExtractToken());
        }
    }
}
