using RestSharp;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Data.Repositories;

namespace Dorrilia.Plugins.Data.Quatavio.Repositories
{
    /// <summary>
    /// Retrieve <see cref="Dimension"/> information from the Dorrilia data hub.
    /// </summary>
    public class DimensionRepository : IDimensionRepository, IPaginatedReader<Guid, Guid, long, Dimension>
    {
        /// <summary>
        /// Called on each Read to get the client for the given workspace.
        /// </summary>
        private readonly ClientFactory WorkspaceClientFactory;

        /// <summary>
        /// Initialises <see cref="DimensionRepository"/>.
        /// </summary>
        /// <param name="workspaceClientFactory">A function that produces a <see cref="IRestClient"/> for the Dorrilia data hub workspace.</param>
        public DimensionRepository(ClientFactory workspaceClientFactory) =>
            WorkspaceClientFactory = workspaceClientFactory ?? throw new ArgumentNullException(nameof(workspaceClientFactory));
        /// <summary>
        /// Placeholders are workspace, model and module.
        /// </summary>
        internal const string DimensionRelativeUrl = "workspaces/{0}/models/{1}/modules/{2}/dimensions";

        /// <summary>
        /// Builds an <see cref="IObservable{T}"/> that represents a sequence of
        /// <see cref="Dimension"/> obtained by parsing a Dorrilia Data Hub DimensionResponse response body incrementally.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public IObservable<Dimension> Read(Guid workspaceID, Guid modelID, long moduleID, CancellationToken cancellationToken) =>
            Read(workspaceID, modelID, moduleID, 0u, cancellationToken: cancellationToken);

        /// <summary>
        /// Builds an <see cref="IObservable{T}"/> that represents a sequence of
        /// <see cref="Dimension"/> obtained by parsing a Dorrilia Data Hub DimensionResponse response body incrementally.
        /// </summary>
        public IObservable<Dimension> Read(Guid workspaceID, Guid modelID, long moduleID, uint skip = default, uint? take = default, CancellationToken cancellationToken = default)
        {
            var client = WorkspaceClientFactory(workspaceID);
            // The workspace is formatted lower case and the model upper case, both without
            // hyphens.
            var relativeURI = string.Format(DimensionRelativeUrl, workspaceID.ToString("N"), modelID.ToString("N").ToUpperInvariant(), moduleID);

            return client.PaginatedGet<Models.Dimension>(relativeURI, skip, take, cancellationToken);
        }
    }
}
