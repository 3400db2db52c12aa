using RestSharp;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Data.Repositories;

namespace Dorrilia.Plugins.Data.Quatavio.Repositories
{
    /// <summary>
    /// Retrieve <see cref="Model"/> information from the Dorrilia data hub.
    /// </summary>
    public class ModelRepository : IModelRepository, IPaginatedReader<Guid, Model>
    {
        /// <summary>
        /// Models are listed per workspace, so the factory is keyed by workspace ID only.
        /// </summary>
        private readonly ClientFactory WorkspaceClientFactory;

        /// <summary>
        /// Initialises <see cref="ModelRepository"/>.
        /// </summary>
        /// <param name="workspaceClientFactory">A function that produces a <see cref="IRestClient"/> for the Dorrilia data hub workspace.</param>
        public ModelRepository(ClientFactory workspaceClientFactory) =>
            WorkspaceClientFactory = workspaceClientFactory ?? throw new ArgumentNullException(nameof(workspaceClientFactory));

        /// <summary>
        /// Takes only the workspace in lower-case "N" format; the model Guid is not involved.
        /// </summary>
        internal const string ModelRelativeUrl = "workspaces/{0}/models";

        /// <summary>
        /// Builds an <see cref="IObservable{T}"/> that represents a sequence of
        /// <see cref="Model"/> obtained by parsing a Dorrilia Data Hub ModelResponse response body incrementally.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public IObservable<Model> Read(Guid workspaceID, CancellationToken cancellationToken) =>
            Read(workspaceID, skip: 0, take: default, cancellationToken: cancellationToken);        

        /// <summary>
        /// Builds an <see cref="IObservable{T}"/> that represents a sequence of
        /// <see cref="Model"/> obtained by parsing a Dorrilia Data Hub ModelResponse response body incrementally.
        /// </summary>
        public IObservable<Model> Read(Guid workspaceID, uint skip = default, uint? take = default, CancellationToken cancellationToken = default)
        {
            var client = WorkspaceClientFactory(workspaceID);

            // The workspace ID is used twice: once to choose the client and once in the path.
            return client.PaginatedGet<Models.Model>(string.Format(ModelRelativeUrl, workspaceID.ToString("N")), skip, take, cancellationToken);
        }
    }
}
