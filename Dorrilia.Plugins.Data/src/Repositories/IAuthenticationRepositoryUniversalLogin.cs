using System.Threading;
using System.Threading.Tasks;

namespace Dorrilia.Plugins.Data.Repositories
{
    /// <summary>
    /// Contract for authentication operations in an API with universal login for a user.
    /// </summary>
    public interface IAuthenticationRepositoryUniversalLogin : IAuthenticationRepository
    {
        /// <summary>
        /// Authenticates a user asynchronously.
        /// </summary>
        /// <param name="codeVerifier">Provide the codeVerifier value that you generated while applying for an authorization code.</param>
        /// <param name="code">Provide the values that you received in the callback URL as a response to the authorization code request
        /// If the request to generate the authorization code succeeded, the callback URL returns</param>
        /// <param name="redirectUri">callback url provided in the code request</param>
        /// <param name="cancellationToken">cancellationToken</param>
        Task<bool> TryAuthenticate(string codeVerifier, string code, string redirectUri, CancellationToken cancellationToken = default(CancellationToken));
    }
}
