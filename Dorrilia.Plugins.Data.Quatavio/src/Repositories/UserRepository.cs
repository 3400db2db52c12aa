using RestSharp;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Dorrilia.Plugins.Data.Quatavio.Models;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Data.Repositories;

namespace Dorrilia.Plugins.Data.Quatavio.Repositories
{
    /// <summary>
    /// Retrieve <see cref="Dorrilia.Plugins.Data.Models.User"/> information from the Dorrilia data hub.
    /// </summary>
    public class UserRepository : IUserRepository
    {
        /// <summary>
        /// The user read uses this one client, not a per-workspace factory.
        /// </summary>
        private readonly IRestClient QuatavioClient;

        /// <summary>
        /// Initialises <see cref="UserRepository"/>.
        /// </summary>
        /// <param name="quatavioClient">Used to issue <see cref="Dorrilia.Plugins.Data.Models.User"/> read requests agains the Dorrilia data hub.</param>
        public UserRepository(IRestClient quatavioClient) =>
            QuatavioClient = quatavioClient ?? throw new ArgumentNullException(nameof(quatavioClient));

        internal const string UserRelativeUrl = "user";

        /// <summary>
        /// Sends a user read request to the Dorrilia data hub; deserialising and returning
        /// the resulting user request response as a <see cref="Task{TResult}"/>.
        /// </summary>
        /// <param name="cancellationToken">Should this operation be externally cancelled.</param>
        /// <returns>User returned by the Dorrilia data hub.</returns>
        public async Task<Dorrilia.Plugins.Data.Models.User> Read(CancellationToken cancellationToken = default)
        {
            var request = new RestRequest(UserRelativeUrl, Method.GET);
            var response = await QuatavioClient.ExecuteTaskAsync<Quatavio.Models.User>(request, cancellationToken);

            // Only 200 counts as success; any other status or a transport error throws.
            if (!response.IsOk(out Exception exception, HttpStatusCode.OK))
                throw exception;

            return response.Data;
        }
    }
}
