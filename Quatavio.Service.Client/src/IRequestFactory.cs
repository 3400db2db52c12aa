/*
 * Each string depends only on the ids passed in. GetUserRequest and GetWorkspaceRequest need none,
 * and deeper calls need every id down the chain from the workspace.
 */
using System;

namespace Quatavio.Service.Client
{
    /// <summary>
    /// Each method builds the request string for one service call and sends nothing itself; the
    /// arguments mirror those of the matching IQuatavioServiceClient method.
    /// </summary>
    public interface IRequestFactory
    {
        string GetUserRequest();
        string GetWorkspaceRequest();
        string GetModelsRequest(Guid workspaceId);
        string GetModulesRequest(Guid workspaceId, Guid modelId);
        string GetModuleRequest(Guid workspaceId, Guid modelId, long moduleId);

        /// <summary>
        /// Builds the string for RefreshModule from the same three ids that GetModuleRequest takes.
        /// </summary>
        string GetModuleRefreshRequest(Guid workspaceId, Guid modelId, long moduleId);

        string GetLineItemsRequest(Guid workspaceId, Guid modelId, long moduleId);
        string GetDimensionsRequest(Guid workspaceId, Guid modelId, long moduleId);
        string GetDimensionRequest(Guid workspaceId, Guid modelId, long moduleId, long dimensionId);
        string GetDimensionMembersRequest(Guid workspaceId, Guid modelId, long moduleId, long dimensionId);

        /// <summary>
        /// Query and mutation requests take the module's ids but not the Query or Mutation itself,
        /// so the query or mutation is not part of the string. The plural forms serve the params
        /// overloads.
        /// </summary>
        string GetQueryRequest(Guid workspaceId, Guid modelId, long moduleId);
        string GetQueriesRequest(Guid workspaceId, Guid modelId, long moduleId);

        string GetMutationRequest(Guid workspaceId, Guid modelId, long moduleId);
        string GetMutationsRequest(Guid workspaceId, Guid modelId, long moduleId);

        string GetQueryResultRequest(Guid workspaceId, Guid modelId, long moduleId, Guid queryId);
        string GetQueryResultsRequest(Guid workspaceId, Guid modelId, long moduleId, Guid queryId);

        /// <summary>
        /// Both cancel forms take one query Guid, as the result forms do, matching the client's
        /// CancelQuery, CancelQueries and GetQueryResult(s) methods.
        /// </summary>
        string GetCancelQueryRequest(Guid workspaceId, Guid modelId, long moduleId, Guid queryId);
        string GetCancelQueriesRequest(Guid workspaceId, Guid modelId, long moduleId, Guid queryId);

    }
}
