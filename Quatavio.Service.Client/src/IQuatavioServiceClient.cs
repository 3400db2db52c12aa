/*
 * Declares the client's operations over workspaces, models and modules. Each call takes the ids of
 * every level above the item it reads, and each answer comes wrapped in ClientResponse<T>. A query
 * can run in one call with RunQuery. It can also be started with ExecuteQuery, ExecuteQueries,
 * ExecuteMutation or ExecuteMutations, which return only a QueryId. GetQueryResult(s) and
 * CancelQuery(ies) take a query Guid alongside the module's ids.
 */
using Quatavio.Service.Client.BModel;
using Quatavio.Service.Client.ClientModel.Data;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;

namespace Quatavio.Service.Client
{
    /// <summary>
    /// Outcome categories for a call, keeping authentication and server failures apart from
    /// cancellation, Gone and unknown failures.
    /// </summary>
    public enum ClientStatus
    {
        Success,
        UnknownFailure,
        ServerFailure,
        AuthenticationFailure,
        Canceled,
        Gone
    }

    public interface IQuatavioServiceClient
    {
        void SetAuthentication(string authenticationToken);
        void AddCookie(string name, string value);

        ClientResponse<User> GetUser(CancellationToken token);
        ClientResponse<List<Workspace>> GetWorkspaces(CancellationToken token);
        ClientResponse<List<Model>> GetModels(Guid workspaces, CancellationToken token);
        ClientResponse<List<Module>> GetModules(Guid worksapceId, Guid modelId, CancellationToken token);
        ClientResponse<Module> GetModule(Guid worksapceId, Guid modelId, long moduleId, CancellationToken token);
        ClientResponse<List<LineItem>> GetLineItems(Guid worksapceId, Guid modelId, long moduleId, CancellationToken token);
        ClientResponse<List<Dimension>> GetDimensions(Guid worksapceId, Guid modelId, long moduleId, CancellationToken token);
        ClientResponse<Dimension> GetDimension(Guid worksapceId, Guid modelId, long moduleId, long dimensionId, CancellationToken token);
        ClientResponse<List<DimensionMember>> GetDimensionMembers(Guid worksapceId, Guid modelId, long moduleId, long dimensionId, CancellationToken token);

        /// <summary>
        /// Only this call, the Get lookups above and RefreshModule accept a CancellationToken. The
        /// Execute, query-result and cancel methods take none.
        /// </summary>
        ClientResponse<QueryResult> RunQuery(Guid workspaceId, Guid modelId, long moduleId, Query query, CancellationToken cancellationToken = default);

        ClientResponse<QueryId> ExecuteQuery(Guid workspaceId, Guid modelId, long moduleId, Query query);
        /// <summary>
        /// The params overloads pair with GetQueryResults and CancelQueries, which return
        /// QueryResults rather than the single QueryResult.
        /// </summary>
        ClientResponse<QueryId> ExecuteQueries(Guid workspaceId, Guid modelId, long moduleId, params Query[] queries);

        ClientResponse<QueryResult> GetQueryResult(Guid workspaceId, Guid modelId, long moduleId, Guid queryId);
        ClientResponse<QueryResults> GetQueryResults(Guid workspaceId, Guid modelId, long moduleId, Guid queryId);

        ClientResponse<QueryId> ExecuteMutation(Guid workspaceId, Guid modelId, long moduleId, Mutation query);
        ClientResponse<QueryId> ExecuteMutations(Guid workspaceId, Guid modelId, long moduleId, params Mutation[] mutations);

        ClientResponse<QueryResult> CancelQuery(Guid workspaceId, Guid modelId, long moduleId, Guid queryId);
        ClientResponse<QueryResults> CancelQueries(Guid workspaceId, Guid modelId, long moduleId, Guid queryId);

        string SessionId { get; }

        ClientResponse<RefreshStatus> RefreshModule(Guid worksapceId, Guid modelId, long moduleId, CancellationToken token);
    }
}
