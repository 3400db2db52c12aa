/*
 * Fetches one User asynchronously; it takes no identifying argument, only an optional token.
 */
namespace Dorrilia.Plugins.Data.Repositories
{
    using Models;
    using System.Threading;
    using System.Threading.Tasks;

    public interface IUserRepository
    {
        Task<User> Read(
            CancellationToken cancellationToken = default
        );
    }
}
