using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Data.Repositories;
using RestSharp;

namespace Dorrilia.Plugins.Data.Quatavio.Repositories
{
    /// <inheritdoc cref="IWorkspaceRepository"/>
    public class WorkspaceRepository : IWorkspaceRepository, IPaginatedReader<Workspace>
    {
        /// <summary> Relative URL to the resource for listing workspaces. </summary>
        internal const string WorkspaceRelativeUrl = "workspaces";

        /// <summary>Initialises a new instance of the <see cref="WorkspaceRepository"/>
        /// with the specified default rest client.</summary>
        /// <param name="defaultClient">The rest client that enables interaction with the default server.</param>
        /// <exception cref="ArgumentNullException"><paramref name="defaultClient"/> is <c>null</c></exception>
        public WorkspaceRepository(IRestClient defaultClient)
        {
            // Rejected early because every read goes through this client.
            if (defaultClient == null) throw new ArgumentNullException(nameof(defaultClient));

            // The default client serves the workspace listing and any workspace without its own
            // data center.
            DefaultClient = defaultClient;
        }

        /// <summary> Gets the <see cref="IRestClient"/> that enables interaction with the default server. </summary>
        protected IRestClient DefaultClient { get; }

        /// <inheritdoc/>
        [ExcludeFromCodeCoverage]
        public virtual IObservable<Workspace> Read(CancellationToken cancellationToken)
            => Read(0, null, cancellationToken);

        /// <inheritdoc/>
        public virtual IObservable<Workspace> Read(uint skip = 0, uint? take = null, CancellationToken cancellationToken = default)
            => DefaultClient.PaginatedGet<Quatavio.Models.Workspace>(WorkspaceRelativeUrl, skip, take, cancellationToken);
    }
}
