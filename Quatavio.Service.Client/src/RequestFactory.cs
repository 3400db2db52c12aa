/*
 * Builds the relative URL for each service endpoint by nesting ids under a base path, through
 * workspace, model and module segments and then dimension, query, mutation or refresh segments.
 * The strings go back to the service client, which may append a querystring and picks the HTTP
 * method, so the same URL can serve different verbs. Every path begins with a slash followed by
 * BasePath.
 */
using System;

namespace Quatavio.Service.Client
{
    public class RequestFactory : IRequestFactory
    {
        /// <summary>
        /// BasePath is inserted verbatim between slashes; with "v2" the user URL is "/v2/user".
        /// </summary>
        public RequestFactory(string basePath)
        {
            BasePath = basePath;
        }

        /// <summary>
        /// Public setter: a change affects every URL built afterwards.
        /// </summary>
        public string BasePath { get; set; }
        public string GetUserRequest()
        {
            return $"/{BasePath}/user";
        }

        public string GetWorkspaceRequest()
        {
            return $"/{BasePath}/workspaces";
        }

        public string GetModelsRequest(Guid workspaceId)
        {
            // The "N" format writes 32 hex digits in lowercase with no hyphens.
            return $"/{BasePath}/workspaces/{workspaceId:N}/models";
        }

        public string GetModulesRequest(Guid workspaceId, Guid modelId)
        {
            // The model id uses the same format but is uppercased, so hex letters in the model id
            // appear as A to F while the workspace id keeps a to f.
            return $"/{BasePath}/workspaces/{workspaceId:N}/models/{modelId.ToString("N").ToUpperInvariant()}/modules";
        }

        public string GetModuleRequest(Guid workspaceId, Guid modelId, long moduleId)
        {
            // Module and dimension ids are longs written in plain decimal.
            return $"/{BasePath}/workspaces/{workspaceId:N}/models/{modelId.ToString("N").ToUpperInvariant()}/modules/{moduleId}";
        }

        public string GetModuleRefreshRequest(Guid workspaceId, Guid modelId, long moduleId)
        {
            // The client POSTs to this URL to start a refresh.
            return $"/{BasePath}/workspaces/{workspaceId:N}/models/{modelId.ToString("N").ToUpperInvariant()}/modules/{moduleId}/refresh";
        }

        public string GetLineItemsRequest(Guid workspaceId, Guid modelId, long moduleId)
        {
            return $"/{BasePath}/workspaces/{workspaceId:N}/models/{modelId.ToString("N").ToUpperInvariant()}/modules/{moduleId}/lineitems";
        }

        public string GetDimensionsRequest(Guid workspaceId, Guid modelId, long moduleId)
        {
            return $"/{BasePath}/workspaces/{workspaceId:N}/models/{modelId.ToString("N").ToUpperInvariant()}/modules/{moduleId}/dimensions";
        }

        public string GetDimensionRequest(Guid workspaceId, Guid modelId, long moduleId, long dimensionId)
        {
            return $"/{BasePath}/workspaces/{workspaceId:N}/models/{modelId.ToString("N").ToUpperInvariant()}/modules/{moduleId}/dimensions/{dimensionId}";
        }

        public string GetDimensionMembersRequest(Guid workspaceId, Guid modelId, long moduleId, long dimensionId)
        {
            return $"/{BasePath}/workspaces/{workspaceId:N}/models/{modelId.ToString("N").ToUpperInvariant()}/modules/{moduleId}/dimensions/{dimensionId}/members";
        }

        public string GetQueryRequest(Guid workspaceId, Guid modelId, long moduleId)
        {
            // Singular query URL, used by RunQuery and ExecuteQuery to submit one query.
            return $"/{BasePath}/workspaces/{workspaceId:N}/models/{modelId.ToString("N").ToUpperInvariant()}/modules/{moduleId}/query";
        }

        public string GetQueriesRequest(Guid workspaceId, Guid modelId, long moduleId)
        {
            return $"/{BasePath}/workspaces/{workspaceId:N}/models/{modelId.ToString("N").ToUpperInvariant()}/modules/{moduleId}/queries";
        }

        public string GetQueryResultRequest(Guid workspaceId, Guid modelId, long moduleId, Guid queryId)
        {
            // Query ids use the default Guid format, lowercase with hyphens, unlike the workspace
            // and model ids.
            return $"/{BasePath}/workspaces/{workspaceId:N}/models/{modelId.ToString("N").ToUpperInvariant()}/modules/{moduleId}/result/{queryId}";
        }

        public string GetQueryResultsRequest(Guid workspaceId, Guid modelId, long moduleId, Guid queryId)
        {
            return $"/{BasePath}/workspaces/{workspaceId:N}/models/{modelId.ToString("N").ToUpperInvariant()}/modules/{moduleId}/results/{queryId}";
        }

        public string GetCancelQueryRequest(Guid workspaceId, Guid modelId, long moduleId, Guid queryId)
        {
            // Same path as GetQueryRequest plus the query id; the client sends DELETE here to
            // cancel.
            return $"/{BasePath}/workspaces/{workspaceId:N}/models/{modelId.ToString("N").ToUpperInvariant()}/modules/{moduleId}/query/{queryId}";
        }

        public string GetCancelQueriesRequest(Guid workspaceId, Guid modelId, long moduleId, Guid queryId)
        {
            return $"/{BasePath}/workspaces/{workspaceId:N}/models/{modelId.ToString("N").ToUpperInvariant()}/modules/{moduleId}/queries/{queryId}";
        }

        public string GetMutationRequest(Guid workspaceId, Guid modelId, long moduleId)
        {
            // Mutation URLs mirror the query ones in singular and plural form.
            return $"/{BasePath}/workspaces/{workspaceId:N}/models/{modelId.ToString("N").ToUpperInvariant()}/modules/{moduleId}/mutation";
        }

        public string GetMutationsRequest(Guid workspaceId, Guid modelId, long moduleId)
        {
            return $"/{BasePath}/workspaces/{workspaceId:N}/models/{modelId.ToString("N").ToUpperInvariant()}/modules/{moduleId}/mutations";
        }
    }
}
