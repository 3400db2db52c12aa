using System;

namespace Dorrilia.Plugins.Data.Models
{
    /// <summary>
    /// Sign-in token; Value is secret, and Expiry marks when RefreshID is needed to obtain a new
    /// one.
    /// </summary>
    public class AuthenticationToken : IAuthenticationToken
    {
        public string TokenId => ID;

        public string TokenValue => Value;

        public DateTime ExpiresAt => Expiry;

        public string RefreshTokenId => RefreshID;

        /// <summary> Unique Token ID </summary>
        public virtual string ID { get; set; }

        /// <summary> Secret token value </summary>
        public virtual string Value { get; set; }

        /// <summary> Expiry Date & Time </summary>
        public virtual DateTime Expiry { get; set; }

        /// <summary> Unique Token Refresh ID </summary>
        public virtual string RefreshID { get; set; }

        /// <summary> Unique Customer ID </summary>
        public virtual string CustomerID { get; set; }
    }
}
