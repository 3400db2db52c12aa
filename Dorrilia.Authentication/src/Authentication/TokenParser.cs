/*
 * Turns an XML or XHTML response into a ClientToken. The text of its single pre element is
 * deserialized as JSON into RawToken, and the needed fields are then copied across. Every failure,
 * from malformed XML to bad JSON or missing sections, gives null rather than an exception.
 */
namespace Dorrilia.Authentication
{
    using System;
    using System.Xml;
    using Newtonsoft.Json;
    using TokenModel;

    public static class TokenParser
    {
        public static ClientToken GetToken(string potentialTicket)
        {
            if (string.IsNullOrWhiteSpace(potentialTicket))
            {
                return null;
            }
            
            var doc = new XmlDocument();

            try
            {
                doc.LoadXml(potentialTicket);
            
                var htmlElements = doc.GetElementsByTagName("pre");
                // Zero pre elements, or more than one, means the input is not treated as a ticket.
                if (htmlElements.Count != 1)
                {
                    return null;
                }

                var token = ParseToken(htmlElements.Item(0)?.InnerText);
                if (token == null)
                {
                    return null;
                }

                // A JSON body without meta or tokenInfo throws NullReferenceException here, which
                // the catch turns into null; ServerId is left unset.
                return new ClientToken
                {
                    RefreshToken = token.TokenInfo.RefreshTokenId,
                    Token = token.TokenInfo.TokenValue,
                    ValidationUrl = token.Meta.ValidationUrl
                };
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static RawToken ParseToken(string potentialTicket)
        {
            try
            {
                if (string.IsNullOrEmpty(potentialTicket))
                {
                    return null;
                }

                // A JSON literal null deserializes to null, and malformed JSON lands in the catch.
                return JsonConvert.DeserializeObject<RawToken>(potentialTicket);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
