/*
 * Adds username-and-password sign-in to the token-based authentication contract. TryAuthenticate
 * reports success as a bool instead of returning the token.
 */
namespace Dorrilia.Plugins.Data.Repositories
{
    using System.Threading;
    using System.Threading.Tasks;

    public interface IAuthenticationBasicRepository :
        IAuthenticationRepository
    {
        Task<bool> TryAuthenticate(
            string username,
            string password,
            CancellationToken cancellationToken = default
        );
    }
}
