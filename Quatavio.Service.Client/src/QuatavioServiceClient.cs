/*
 * Exposes the service's read, query, mutation, cancel and refresh calls as synchronous methods
 * that each return a ClientResponse rather than throwing. Every method asks the injected request
 * factory for a relative URL, list calls append the paging querystring, and the URL goes to one of
 * the base class's Execute, ExecutePaged or Cancel helpers. Those helpers send it through the
 * injected request client and map HTTP outcomes to ClientStatus values. RunQuery alone chains
 * calls: it submits a query, then polls its result until the server stops reporting it in
 * progress.
 */
using System;
using System.Collections.Generic;
using Quatavio.Service.Client.BModel;
using Quatavio.Service.Client.ClientModel.Data;
using Quatavio.Service.Client.Client;
using Newtonsoft.Json;
using Dimension = Quatavio.Service.Client.BModel.Dimension;
using LineItem = Quatavio.Service.Client.BModel.LineItem;
using Module = Quatavio.Service.Client.BModel.Module;
using System.Net.Http;
using System.Threading;

namespace Quatavio.Service.Client
{
    public class QuatavioServiceClient : QuatavioServiceClientBase, IQuatavioServiceClient
    {
        /// <summary>
        /// Both dependencies land on base-class properties that every call reads: the factory
        /// supplies URLs and the client sends them.
        /// </summary>
        public QuatavioServiceClient(IRequestClient configuredClient, IRequestFactory requestFactory)
        {
            Client = configuredClient;
            Requests = requestFactory;
        }

        #region IQuatavioClient Methods

        public ClientResponse<User> GetUser(CancellationToken token)
        {
            // Single objects skip BuildQuerystring and go through the GET overload of Execute,
            // which takes the caller's token.
            var request = Requests.GetUserRequest();
            return Execute<User>(request, token);
        }

        public ClientResponse<List<Workspace>> GetWorkspaces(CancellationToken token)
        {
            // List endpoints append offset=0 and limit=int.MaxValue so the whole collection comes
            // back in one page; ExecutePaged then returns only the page's Items, dropping Limit,
            // Offset, More and Total.
            var request = BuildQuerystring(Requests.GetWorkspaceRequest());
            return ExecutePaged<Workspace>(request, token);
        }

        public ClientResponse<List<Model>> GetModels(Guid workspaceId, CancellationToken token)
        {
            var request = BuildQuerystring(Requests.GetModelsRequest(workspaceId));
            return ExecutePaged<Model>(request, token);
        }

        public ClientResponse<List<Module>> GetModules(Guid worksapceId, Guid modelId, CancellationToken token)
        {
            var request = BuildQuerystring(Requests.GetModulesRequest(worksapceId, modelId));
            return ExecutePaged<Module>(request, token);
        }

        public ClientResponse<Module> GetModule(Guid worksapceId, Guid modelId, long moduleId, CancellationToken token)
        {
            var request = Requests.GetModuleRequest(worksapceId, modelId, moduleId);
            return Execute<Module>(request, token);
        }

        public ClientResponse<List<LineItem>> GetLineItems(Guid worksapceId, Guid modelId, long moduleId, CancellationToken token)
        {
            var request = BuildQuerystring(Requests.GetLineItemsRequest(worksapceId, modelId, moduleId));
            return ExecutePaged<LineItem>(request, token);
        }

        public ClientResponse<List<Dimension>> GetDimensions(Guid worksapceId, Guid modelId, long moduleId, CancellationToken token)
        {
            var request = BuildQuerystring(Requests.GetDimensionsRequest(worksapceId, modelId, moduleId));
            return ExecutePaged<Dimension>(request, token);
        }

        public ClientResponse<Dimension> GetDimension(Guid worksapceId, Guid modelId, long moduleId, long dimensionId, CancellationToken token)
        {
            var request = Requests.GetDimensionRequest(worksapceId, modelId, moduleId, dimensionId);
            return Execute<Dimension>(request, token);
        }

        public ClientResponse<List<DimensionMember>> GetDimensionMembers(Guid worksapceId, Guid modelId, long moduleId, long dimensionId, CancellationToken token)
        {
            var request = BuildQuerystring(Requests.GetDimensionMembersRequest(worksapceId, modelId, moduleId, dimensionId));
            return ExecutePaged<DimensionMember>(request, token);
        }

        /// <summary>
        /// Submits the query, then polls its result URL until the result leaves the in-progress
        /// state, a poll fails, or cancellation is seen between polls.
        /// </summary>
        public ClientResponse<QueryResult> RunQuery(Guid workspaceId, Guid modelId, long moduleId, Query query, CancellationToken cancellationToken = new CancellationToken())
        {
            var request = Requests.GetQueryRequest(workspaceId, modelId, moduleId);
            // A single query is posted as one object rather than an array, with a fresh token, so
            // this submit step cannot be canceled.
            var queryIdResponse = Execute<QueryId>(request, query);

            // With no query id there is nothing to poll, so the submit step's status and message
            // are passed on, or UnknownFailure with a null message when there is no response at
            // all.
            if (queryIdResponse?.Item == null)
            {
                return new ClientResponse<QueryResult>(null, queryIdResponse?.Status ?? ClientStatus.UnknownFailure, queryIdResponse?.Message);
            }

            ClientResponse<QueryResult> response = null;

            var resultRequest = Requests.GetQueryResultRequest(workspaceId, modelId, moduleId, queryIdResponse.Item.Id);

            do
            {
                // Cancellation is checked only here, between polls, because the token is never
                // passed to the requests; a default token fails the first test and is skipped
                // outright.
                if (
                    cancellationToken != new CancellationToken() &&
                    cancellationToken.CanBeCanceled &&
                    cancellationToken.IsCancellationRequested)
                {
                    return new ClientResponse<QueryResult>(null, ClientStatus.Canceled, "Canceled by user");
                }

                // Each poll decides the loop: a failed status or a result code other than
                // QueryInProgress ends it, and that response is returned as is.
                response = Execute<QueryResult>(resultRequest);
                // The 100 ms pause also follows the final poll, so RunQuery always returns at
                // least that long after its last request.
                System.Threading.Thread.Sleep(100);
            } while (response != null &&
                    response.Status == ClientStatus.Success &&
                    response.Item.Status.Code == QueryCode.QueryInProgress);

            return response;
        }

        /// <summary>
        /// Submits a query and returns at once with its id, leaving polling to the caller through
        /// GetQueryResult.
        /// </summary>
        public ClientResponse<QueryId> ExecuteQuery(Guid workspaceId, Guid modelId, long moduleId, Query query)
        {
            var request = Requests.GetQueryRequest(workspaceId, modelId, moduleId);
            var queryIdResponse = Execute<QueryId>(request, query);

            return queryIdResponse;
        }

        public ClientResponse<QueryId> ExecuteQueries(Guid workspaceId, Guid modelId, long moduleId, params Query[] queries)
        {
            // Several queries go to the plural queries URL; the base helper posts them as an array
            // unless exactly one is given, in which case that one is sent alone.
            var request = Requests.GetQueriesRequest(workspaceId, modelId, moduleId);
            var queryIdResponse = Execute<QueryId>(request, queries);

            return queryIdResponse;
        }

        public ClientResponse<QueryId> ExecuteMutation(Guid workspaceId, Guid modelId, long moduleId, Mutation mutation)
        {
            // Same flow as ExecuteQuery but against the mutation URL; the reply is still a
            // QueryId.
            var request = Requests.GetMutationRequest(workspaceId, modelId, moduleId);
            var queryIdResponse = Execute<QueryId>(request, mutation);

            return queryIdResponse;
        }
        public ClientResponse<QueryId> ExecuteMutations(Guid workspaceId, Guid modelId, long moduleId, params Mutation[] mutations)
        {
            // Batch form of ExecuteMutation, sent to the plural mutations URL.
            var request = Requests.GetMutationsRequest(workspaceId, modelId, moduleId);
            var queryIdResponse = Execute<QueryId>(request, mutations);

            return queryIdResponse;
        }



        public  ClientResponse<QueryResult> GetQueryResult(Guid workspaceId, Guid modelId, long moduleId, Guid queryId)
        {
             var request = Requests.GetQueryResultRequest(workspaceId, modelId, moduleId, queryId);
             // Passing a fresh token selects the GET overload of Execute; the result is fetched
             // once with no polling, so it may still report the query as in progress.
             var result = Execute<QueryResult>(request, new CancellationToken());

             return result;
        } 

        public ClientResponse<QueryResults> GetQueryResults(Guid workspaceId, Guid modelId, long moduleId, Guid queryId)
        {
            var request = Requests.GetQueryResultsRequest(workspaceId, modelId, moduleId, queryId);
            // Reads the plural results URL for the given query id once, without polling.
            var result = Execute<QueryResults>(request);

            return result;
        }

        public ClientResponse<QueryResult> CancelQuery(Guid workspaceId, Guid modelId, long moduleId, Guid queryId)
        {
            var request = Requests.GetCancelQueryRequest(workspaceId, modelId, moduleId, queryId);
            // Cancel sends a DELETE to the query's own URL with a token that is never canceled,
            // and any exception becomes UnknownFailure.
            var result = Cancel<QueryResult>(request);

            return result;
        }

        public ClientResponse<QueryResults> CancelQueries(Guid workspaceId, Guid modelId, long moduleId, Guid queryId)
        {
            var request = Requests.GetCancelQueriesRequest(workspaceId, modelId, moduleId, queryId);
            // Same DELETE approach against the plural queries URL.
            var result = Cancel<QueryResults>(request);

            return result;
        }

        public ClientResponse<RefreshStatus> RefreshModule(Guid worksapceId, Guid modelId, long moduleId, CancellationToken token)
        {
            var request = Requests.GetModuleRefreshRequest(worksapceId, modelId, moduleId);
            // Explicit POST overload with no content items, so an empty content array reaches the
            // request client; an exception after the token is canceled is reported as Canceled.
            var result = Execute<RefreshStatus>(request, token, HttpMethod.Post);

            return result;
        }

        #endregion

        public void SetAuthentication(string authenticationToken)
        {
            // Only forwards to the request client; this class keeps no authentication or cookie
            // state of its own.
            Client.SetAuthentication(authenticationToken);
        }

        public void AddCookie(string name, string value)
        {
            Client.AddCookie(name, value);
        }
    }
}
