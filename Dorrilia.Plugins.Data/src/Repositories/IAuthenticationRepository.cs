/*
 * Sets the contract for token-based authentication. Tokens are published on an observable stream,
 * a refresh reports success as a bool, and validation turns a token into user info.
 */
namespace Dorrilia.Plugins.Data.Repositories
{
    using Models;
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    public interface IAuthenticationRepository
    {
        /// <summary>
        /// Subscribers receive tokens as they are pushed onto this stream.
        /// </summary>
        IObservable<AuthenticationToken> TokenStream { get; }

        Task<bool> RefreshAuthentication(
            AuthenticationToken token,
            CancellationToken cancellationToken = default
        );

        Task<IUserInfo> ValidateAuthentication(
            AuthenticationToken token,
            CancellationToken cancellationToken = default
        );
    }
}
