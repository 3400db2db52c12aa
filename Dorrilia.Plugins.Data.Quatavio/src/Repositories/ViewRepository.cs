using System;
using System.Collections.Generic;
using System.Net;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Data.Repositories;
using Newtonsoft.Json;
using RestSharp;

namespace Dorrilia.Plugins.Data.Quatavio.Repositories
{
    /// <inheritdoc cref="IViewRepository"/>
    public class ViewRepository : IViewRepository, IPaginatedReader<Guid, Guid, long, long, Guid, CellData>
    {
        /// <summary>
        /// Relative URL to the JSON definition of a given view.
        /// Format parameters in order are workspace ID, model ID, module and view ID.
        /// </summary>
        internal const string ViewDefinitionUrl = "workspaces/{0}/models/{1}/modules/{2}/views/{3}";

        /// <summary>
        /// Relative URL to the resource for checking if a given export result is ready.
        /// Format parameters in order are workspace, model, module, view, request ID.
        /// </summary>
        internal const string ViewRequestStatusUrl = ViewDefinitionUrl + "/{4}/status";

        /// <summary>
        /// Relative URL to the resource for retrieving formatted output from a given query ID.
        /// Format parameters in order are workspace, model, module, view and query ID.
        /// </summary>
        internal const string ViewDataRelativeUrl = ViewDefinitionUrl + "/{4}/result/paged";

        /// <summary>
        /// Relative URL to the resource for retrieving the info summary of a given view.
        /// Format parameters in order are workspace, model, module and view ID.
        /// </summary>
        internal const string ViewInfoUrl = ViewDefinitionUrl + "/summary";

        /// <summary>
        /// Resolves the client for a workspace's data center; every request in this class goes
        /// through it, so each call is sent to the server hosting that workspace.
        /// </summary>
        private readonly ClientFactory WorkspaceClientFactory;

        /// <summary>Initialises a new instance of the <see cref="ViewRepository"/>
        /// with the specified factory.</summary>
        /// <param name="workspaceClientFactory">The generator for workspace specific QUATAVIO clients.</param>
        /// <exception cref="ArgumentNullException"><paramref name="workspaceClientFactory"/> is <c>null</c></exception>
        public ViewRepository(ClientFactory workspaceClientFactory)
        {
            // Fails at construction so a missing factory is not first seen as a null reference on
            // the first request.
            if (workspaceClientFactory == null) throw new ArgumentNullException(nameof(workspaceClientFactory));

            WorkspaceClientFactory = workspaceClientFactory;
        }

        /// <summary>
        /// Fetches the view summary. With a null page selection no query string is appended; an
        /// empty sequence still appends "?pageSelection=" with no IDs.
        /// </summary>
        public async Task<ViewDefinition> GetInfo(Guid workspaceID, Guid modelID, long moduleID, long viewID, IEnumerable<long> selectedPageMemberIDs = null, CancellationToken cancellationToken = default)
        {
            // The query string is added to the format template before string.Format, so any braces
            // in it would be read as format items; joined long IDs contain none.
            var parametrised = selectedPageMemberIDs == null ? ViewInfoUrl : ViewInfoUrl + PageIDsToQueryString(selectedPageMemberIDs);

            // Workspace IDs use the "N" format, 32 hex digits with no hyphens, in lower case,
            // while model IDs are upper-cased, e.g. "0f8e...": the two IDs are formatted
            // differently on purpose and must stay that way.
            var request = new RestRequest(
                string.Format(parametrised, workspaceID.ToString("N"), modelID.ToString("N").ToUpperInvariant(), moduleID, viewID),
                Method.GET);

            // The factory is called with a default token, so cancellation only reaches the HTTP
            // call. If resolving the client faults, anticedant.Result throws an AggregateException
            // wrapping the cause.
            var response = await WorkspaceClientFactory(workspaceID, default)
                .ContinueWith(anticedant => anticedant.Result.ExecuteTaskAsync<Quatavio.Models.ViewDefinition>(request, cancellationToken))
                .Unwrap();

            // Any status other than 200 is raised as the exception built by IsOk, so the Data
            // below is only read for a successful response.
            if (!response.IsOk(out var ex, HttpStatusCode.OK)) throw ex;

            return response.Data;
        }

        /// <summary>
        /// Same request shape as GetInfo but against the full definition resource rather than its
        /// summary.
        /// </summary>
        public async Task<ViewDefinition> Read(Guid workspaceID, Guid modelID, long moduleID, long viewID, IEnumerable<long> selectedPageMemberIDs = null, CancellationToken cancellationToken = default)
        {
            var parametrised = selectedPageMemberIDs == null ? ViewDefinitionUrl : ViewDefinitionUrl + PageIDsToQueryString(selectedPageMemberIDs);

            var request = new RestRequest(
                string.Format(parametrised, workspaceID.ToString("N"), modelID.ToString("N").ToUpperInvariant(), moduleID, viewID),
                Method.GET);

            var response = await WorkspaceClientFactory(workspaceID, default)
                .ContinueWith(anticedant => anticedant.Result.ExecuteTaskAsync<Quatavio.Models.ViewDefinition>(request, cancellationToken))
                .Unwrap();

            if (!response.IsOk(out var ex, HttpStatusCode.OK)) throw ex;

            return response.Data;
        }

        /// <summary>
        /// Starts a view query by POSTing version information to the definition URL; the returned
        /// GUID is the handle used by GetStatus and the paged Read.
        /// </summary>
        public async Task<Guid> Query(Guid workspaceID, Guid modelID, long moduleID, long viewID, IEnumerable<long> selectedPageMemberIDs, ViewRequest viewRequest, CancellationToken cancellationToken = default)
        {
            // Page selection is required here, unlike the GET methods, so the query string is
            // always appended.
            if (selectedPageMemberIDs == null) throw new ArgumentNullException(nameof(selectedPageMemberIDs));
            if (viewRequest == null) throw new ArgumentNullException(nameof(viewRequest));

            var parametrised = selectedPageMemberIDs == null ? ViewDefinitionUrl : ViewDefinitionUrl + PageIDsToQueryString(selectedPageMemberIDs);

            var request = new RestRequest(
                string.Format(parametrised, workspaceID.ToString("N"), modelID.ToString("N").ToUpperInvariant(), moduleID, viewID),
                Method.POST);

            // Only the version fields of the request are serialised as the body, via Versioning.
            request.AddJsonBody(Versioning.FromRequest(viewRequest));

            var response = await WorkspaceClientFactory(workspaceID, default)
                .ContinueWith(anticedant => anticedant.Result.ExecuteTaskAsync<QueryResult>(request, cancellationToken))
                .Unwrap();

            if (!response.IsOk(out var ex, HttpStatusCode.OK)) throw ex;

            // The ID comes from the "queryId" field of the response body.
            return response.Data.ID;
        }

        /// <summary>
        /// Polls whether a started query's results are ready; the query ID fills the fifth format
        /// slot.
        /// </summary>
        public async Task<QueryStatus> GetStatus(Guid workspaceID, Guid modelID, long moduleID, long viewID, Guid viewQueryID, CancellationToken cancellationToken = default)
        {
            var request = new RestRequest(
                string.Format(ViewRequestStatusUrl, workspaceID.ToString("N"), modelID.ToString("N").ToUpperInvariant(), moduleID, viewID, viewQueryID),
                Method.GET);

            var response = await WorkspaceClientFactory(workspaceID, default)
                .ContinueWith(anticedant => anticedant.Result.ExecuteTaskAsync<Quatavio.Models.QueryStatus>(request, cancellationToken))
                .Unwrap();

            if (!response.IsOk(out var ex, HttpStatusCode.OK)) throw ex;

            return response.Data;
        }

        /// <summary>
        /// Streams result cells page by page from the given query; skip and take are passed
        /// straight to the paginated reader, and a null take reads to the end.
        /// </summary>
        public IObservable<CellData> Read(Guid workspaceID, Guid modelID, long moduleID, long viewID, Guid viewQueryID, uint skip = 0, uint? take = null, CancellationToken cancellationToken = default)
        {
            return WorkspaceClientFactory(workspaceID, default).PaginatedGet<Quatavio.Models.CellData>(
                string.Format(ViewDataRelativeUrl, workspaceID.ToString("N"), modelID.ToString("N").ToUpperInvariant(), moduleID, viewID, viewQueryID),
                skip, take, cancellationToken);
        }

        /// <summary>
        /// Joins IDs with commas, e.g. {3, 17} gives "?pageSelection=3,17".
        /// </summary>
        private static string PageIDsToQueryString(IEnumerable<long> selectedPageMemberIDs)
        {
            return "?pageSelection=" + string.Join(",", selectedPageMemberIDs);
        }

        internal class QueryResult
        {
            /// <summary> Gets or sets the ID of a query request. </summary>
            [JsonProperty("queryId")]
            public Guid ID { get; set; }
        }

        /// <summary>
        /// Defines an optional part of a <see cref="ViewRequest"/> in a format suitable for serialisation.
        /// </summary>
        internal class Versioning
        {
            /// <summary>
            /// Initialises a new instance of the <see cref="Versioning"/> class
            /// from the given view definition.
            /// </summary>
            /// <param name="definition">The model to extract the version information from.</param>
            public static Versioning FromDefinition(ViewDefinition definition) => new Versioning
            {
                viewVersion = definition.Version,
                pageAxisVersion = definition?.Definition?.PageAxis?.Version,
                rowAxisVersion = definition?.Definition?.RowAxis?.Version,
                columnAxisVersion = definition?.Definition?.ColumnAxis?.Version,
            };

            /// <summary>
            /// Initialises a new instance of the <see cref="Versioning"/> class
            /// from the given view request.
            /// </summary>
            /// <param name="request">The model to extract the version information from.</param>
            public static Versioning FromRequest(ViewRequest request) => new Versioning
            {
                viewVersion = request.Version,
                pageAxisVersion = request.PagesVersion,
                rowAxisVersion = request.RowVersion,
                columnAxisVersion = request.ColumnVersion,
            };

            /// <summary>
            /// Instances are built only through the two factory methods inside this assembly.
            /// </summary>
            internal Versioning() { }

            /// <summary> The version GUID of the view used in this request. </summary>
            public string viewVersion { get; internal set; }

            /// <summary> The version GUID of the page axis to use in this request. </summary>
            public string pageAxisVersion { get; internal set; }

            /// <summary> The version GUID of the row axis to use in this request. </summary>
            public string rowAxisVersion { get; internal set; }

            /// <summary> The version GUID of the column axis to use in this request. </summary>
            public string columnAxisVersion { get; internal set; }
        }
    }
}
