namespace Dorrilia.Plugins.Data.Repositories
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Single sign-on using an address and a cookie string.
    /// </summary>
    public interface IAuthenticationSsoRepository :
        IAuthenticationRepository
    {
        /// <summary>
        /// Returns false when sign-in does not succeed.
        /// </summary>
        Task<bool> TryAuthenticate(
            Uri uri,
            string cookies,
            CancellationToken cancellationToken = default
        );

        /// <summary>
        /// Reads the token from the final sign-in page; returns false when the page holds none.
        /// </summary>
        bool TryInitialiseTokenFromResponse(string content);
    }
}
