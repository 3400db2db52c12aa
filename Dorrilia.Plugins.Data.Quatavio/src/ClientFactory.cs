/*
 * Declares an async factory delegate that yields a RestSharp client for one workspace GUID, with
 * optional cancellation.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using RestSharp;

namespace Dorrilia.Plugins.Data.Quatavio
{
    public delegate Task<IRestClient> ClientFactory(
        Guid workspaceID,
        CancellationToken cancellationToken = default(CancellationToken));
}
