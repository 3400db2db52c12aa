using System;

namespace Dorrilia.Plugins.Data.Models
{
    /// <summary>
    /// Get the API access token if the authentication is successful.
    /// </summary>
    public interface IAuthenticationToken
    {
        /// <summary>
        /// Gets the token id of the access token.
        /// </summary>
        string TokenId { get; }

        /// <summary>
        /// Gets the token value of the access token.
        /// </summary>
        string TokenValue { get; }

        /// <summary>
        /// Gets date and time of the expiry of the access token.
        /// </summary>
        DateTime ExpiresAt { get; }

        /// <summary>
        /// Gets token id of the refresh token.
        /// </summary>
        string RefreshTokenId { get; }
    }
}
