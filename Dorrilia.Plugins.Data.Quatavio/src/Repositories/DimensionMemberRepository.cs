using RestSharp;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Data.Repositories;

namespace Dorrilia.Plugins.Data.Quatavio.Repositories
{
    /// <summary>
    /// Retrieve <see cref="DimensionMember"/> information from the Dorrilia data hub.
    /// </summary>
    public class DimensionMemberRepository : IDimensionMemberRepository, IPaginatedReader<Guid, Guid, long, long, DimensionMember>, IPaginatedReader<Guid, Guid, long, long, long, IEnumerable<long>, DimensionMember>
    {
        /// <summary>
        /// Called once per Read with the workspace ID, so each workspace can get its own client.
        /// </summary>
        private readonly ClientFactory WorkspaceClientFactory;

        /// <summary>
        /// Initialises <see cref="DimensionMemberRepository"/>.
        /// </summary>
        /// <param name="workspaceClientFactory">A function that produces a <see cref="IRestClient"/> for the Dorrilia data hub workspace.</param>
        public DimensionMemberRepository(ClientFactory workspaceClientFactory) =>
            WorkspaceClientFactory = workspaceClientFactory ?? throw new ArgumentNullException(nameof(workspaceClientFactory));

        /// <summary>
        /// Placeholders are workspace, model, module and dimension, in that order; Read fills them
        /// in the same order.
        /// </summary>
        internal const string ModuleDimensionMemberRelativeUrl = "workspaces/{0}/models/{1}/modules/{2}/dimensions/{3}/members";       

        /// <summary>
        /// Builds an <see cref="IObservable{T}"/> that represents a sequence of
        /// <see cref="DimensionMember"/> obtained by parsing a Dorrilia Data Hub DimensionMembersResponse response body incrementally.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public IObservable<DimensionMember> Read(Guid workspaceID, Guid modelID, long moduleID, long dimensionID, CancellationToken cancellationToken) =>
            Read(workspaceID, modelID, moduleID, dimensionID, skip: 0, cancellationToken: cancellationToken);

        /// <summary>
        /// Builds an <see cref="IObservable{T}"/> that represents a sequence of
        /// <see cref="DimensionMember"/> obtained by parsing a Dorrilia Data Hub DimensionMembersResponse response body incrementally.
        /// </summary>
        public IObservable<DimensionMember> Read(Guid workspaceID, Guid modelID, long moduleID, long dimensionID, uint skip = default, uint? take = default, CancellationToken cancellationToken = default)
        {
            // Only the factory's result is passed on; no request is sent here, the paging helper
            // decides when to fetch.
            var client = WorkspaceClientFactory(workspaceID);
            // The workspace goes in as 32 hex digits with no hyphens, lower case, and the model as
            // the same digits upper case. For example a model Guid of ab12...ef becomes AB12...EF.
            var relativeURI = string.Format(ModuleDimensionMemberRelativeUrl, workspaceID.ToString("N"), modelID.ToString("N").ToUpperInvariant(), moduleID, dimensionID);

            // A skip of 0 starts at the first member; a null take leaves the count to the paging
            // helper.
            return client.PaginatedGet<Models.DimensionMember>(relativeURI, skip, take, cancellationToken);
        }

        /// <summary>
        /// Same as the module route, with the view ID placed before the dimension ID.
        /// </summary>
        internal const string ViewDimensionMemberRelativeUrl = "workspaces/{0}/models/{1}/modules/{2}/views/{3}/dimensions/{4}/members";

        /// <summary>
        /// Builds an <see cref="IObservable{T}"/> that represents a sequence of
        /// <see cref="DimensionMember"/> obtained by parsing a Dorrilia Data Hub DimensionMembersResponse response body incrementally.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public IObservable<DimensionMember> Read(Guid workspaceID, Guid modelID, long moduleID, long viewID, long dimensionID, IEnumerable<long> selectedPagesIDs, CancellationToken cancellationToken) =>
            Read(workspaceID, modelID, moduleID, viewID, dimensionID, selectedPagesIDs, 0u, cancellationToken: cancellationToken);

        /// <summary>
        /// Builds an <see cref="IObservable{T}"/> that represents a sequence of
        /// <see cref="DimensionMember"/> obtained by parsing a Dorrilia Data Hub DimensionMembersResponse response body incrementally.
        /// </summary>
        public IObservable<DimensionMember> Read(Guid workspaceID, Guid modelID, long moduleID, long viewID, long dimensionID, IEnumerable<long> selectedPagesIDs, uint skip = default, uint? take = default, CancellationToken cancellationToken = default)
        {
            // The view ID and page IDs only change the URL and the query; the client is still
            // chosen by workspace alone.
            var client = WorkspaceClientFactory(workspaceID);
            var viewUri = string.Format(ViewDimensionMemberRelativeUrl, workspaceID.ToString("N"), modelID.ToString("N").ToUpperInvariant(), moduleID, viewID, dimensionID);

            // A null page list is passed on as null rather than as an empty array. The sequence is
            // copied to an array here, so it is enumerated once, when the observable is built.
            var result = client.PaginatedGet<Models.DimensionMember>(viewUri, selectedPagesIDs?.ToArray(), skip, take, cancellationToken);

            return result;
        }
    }
}
