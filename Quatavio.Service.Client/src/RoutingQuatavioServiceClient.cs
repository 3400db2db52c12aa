/*
 * Sends each call to the service client for the server that hosts its workspace. Server URLs per
 * workspace come either from GetWorkspaces, which rebuilds the map from each workspace's
 * data-center info, or from TryAddServerAddress. Unknown workspaces, and calls without a
 * workspace, go to the default server. Clients are made by the factory on first use of a URL and
 * cached by URL. The stored token and cookies are replayed onto each new client, so it matches the
 * ones already made.
 */
using Quatavio.Service.Client;
using Quatavio.Service.Client.BModel;
using Quatavio.Service.Client.ClientModel.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Quatavio.Service.Client
{
    public class RoutingQuatavioServiceClient : IQuatavioServiceClient
    {
        public string SessionId 
        {
            // Joins the session ids of all clients made so far, skipping empty ones. Example: ids
            // "a", "" and "b" give "a, b".
            get => string.Join(", ", this.servers.Values.Select(x => x.SessionId).Where(x => !string.IsNullOrEmpty(x))) ;
        }

        private readonly string DefaultQuatavioServiceClientUrl;
        private Func<string, IQuatavioServiceClient> quatavioServiceClientFactory;
        /// <summary>
        /// Maps workspace id to server URL; GetWorkspaces can set it to null.
        /// </summary>
        private Dictionary<Guid, string> serverAddresses;
        /// <summary>
        /// Maps server URL to its client. It holds the default client from construction onward and
        /// grows as new URLs are used.
        /// </summary>
        private Dictionary<string, IQuatavioServiceClient> servers;
        /// <summary>
        /// Cookies by name, kept so that clients created later get the same ones.
        /// </summary>
        private Dictionary<string, string> cookieDictionary = new Dictionary<string, string>();
        /// <summary>
        /// Last token given to SetAuthentication, applied to clients created later.
        /// </summary>
        private string authenticationToken;

        public RoutingQuatavioServiceClient(string defaultQuatavioServiceClientUrl, Func<string, IQuatavioServiceClient> quatavioServiceClientFactory)
        {
            if(defaultQuatavioServiceClientUrl == null)
            {
                throw new ArgumentNullException(nameof(defaultQuatavioServiceClientUrl));
            }

            if (quatavioServiceClientFactory == null)
            {
                throw new ArgumentNullException(nameof(quatavioServiceClientFactory));
            }

            this.DefaultQuatavioServiceClientUrl = defaultQuatavioServiceClientUrl;
            this.quatavioServiceClientFactory = quatavioServiceClientFactory;

            this.serverAddresses = new Dictionary<Guid, string>();
            this.servers = new Dictionary<string, IQuatavioServiceClient>();

            // The default client is created at once and never removed, so the lookup of the
            // default url in GetQuatavioServiceClient always finds it.
            var quatavioClient = quatavioServiceClientFactory(defaultQuatavioServiceClientUrl);
            if(quatavioClient == null)
            {
                throw new Exception("factory returned null for the default client");
            }

            this.servers[defaultQuatavioServiceClientUrl] = quatavioClient;
        }

        /// <summary>
        /// Returns false for a null address, or for a workspace that already has one, so the first
        /// address stays.
        /// </summary>
        public bool TryAddServerAddress(Guid workspaceID, string serverAddress)
        {
            if(serverAddress == null)
            {
                return false;
            }
            // GetWorkspaces can leave the map null, so it is recreated before use.
            this.serverAddresses = this.serverAddresses ?? new Dictionary<Guid, string>();
            if (serverAddresses.ContainsKey(workspaceID))
            {
                return false;
            }

            serverAddresses.Add(workspaceID, serverAddress);
            return true;
        }
        /// <summary>
        /// Reaches only the clients that exist now; clients made later get the token from the
        /// stored field in GetQuatavioServiceClient.
        /// </summary>
        public void SetAuthentication(string authenticationToken)
        {
            this.authenticationToken = authenticationToken;
            foreach(var server in this.servers.Values)
            {
                server.SetAuthentication(authenticationToken);
            }
        }

        public void AddCookie(string name, string value)
        {
            // Blank or whitespace names are ignored. A repeated name overwrites the stored value
            // and is sent again to every existing client.
            if (string.IsNullOrWhiteSpace(name))
            {
                return;
            }
            this.cookieDictionary[name] = value;
            foreach (var server in this.servers.Values)
            {
                server.AddCookie(name, value);
            }
        }

        public ClientResponse<List<Workspace>> GetWorkspaces(CancellationToken token)
        {
            var response = GetQuatavioServiceClient().GetWorkspaces(token);
            // Replaces the whole map, including addresses added through TryAddServerAddress.
            // Workspaces without data-center info are left out and fall back to the default
            // server. If the response has no items the map becomes null, which GetQuatavioServiceClient
            // handles through its null check.
            this.serverAddresses = response.Item?.Where(x => x.DataCenterInfo != null).ToDictionary(x => x.Id, x => x.DataCenterInfo.ServiceBaseUrl);
            return response;
        }

        /// <summary>
        /// GetModels and GetUser go to the default server; GetModels does so even though it takes a
        /// workspace id.
        /// </summary>
        public ClientResponse<List<Model>> GetModels(Guid workspaceID, CancellationToken token)
        {
            return GetQuatavioServiceClient().GetModels(workspaceID, token);
        }

        public ClientResponse<User> GetUser(CancellationToken token)
        {
            return GetQuatavioServiceClient().GetUser(token);
        }

        /// <summary>
        /// Workspace-scoped calls from here on go to that workspace's server, or to the default one
        /// when no address is known.
        /// </summary>
        public ClientResponse<Module> GetModule(Guid workspaceID, Guid modelId, long moduleId, CancellationToken token)
        {
            return GetQuatavioServiceClient(workspaceID).GetModule(workspaceID, modelId, moduleId, token);
        }

        public ClientResponse<List<Module>> GetModules(Guid workspaceID, Guid modelId, CancellationToken token)
        {
            return GetQuatavioServiceClient(workspaceID).GetModules(workspaceID, modelId, token);
        }

        public ClientResponse<QueryResults> CancelQueries(Guid workspaceID, Guid modelId, long moduleId, Guid queryId)
        {
            return GetQuatavioServiceClient(workspaceID).CancelQueries(workspaceID, modelId, moduleId, queryId);
        }

        public ClientResponse<QueryResult> CancelQuery(Guid workspaceID, Guid modelId, long moduleId, Guid queryId)
        {
            return GetQuatavioServiceClient(workspaceID).CancelQuery(workspaceID, modelId, moduleId, queryId);
        }

        public ClientResponse<QueryId> ExecuteMutation(Guid workspaceID, Guid modelId, long moduleId, Mutation query)
        {
            return GetQuatavioServiceClient(workspaceID).ExecuteMutation(workspaceID, modelId, moduleId, query);
        }

        public ClientResponse<QueryId> ExecuteMutations(Guid workspaceID, Guid modelId, long moduleId, params Mutation[] mutations)
        {
            return GetQuatavioServiceClient(workspaceID).ExecuteMutations(workspaceID, modelId, moduleId, mutations);
        }

        public ClientResponse<QueryId> ExecuteQueries(Guid workspaceID, Guid modelId, long moduleId, params Query[] queries)
        {
            return GetQuatavioServiceClient(workspaceID).ExecuteQueries(workspaceID, modelId, moduleId, queries);
        }

        public ClientResponse<QueryId> ExecuteQuery(Guid workspaceID, Guid modelId, long moduleId, Query query)
        {
            return GetQuatavioServiceClient(workspaceID).ExecuteQuery(workspaceID, modelId, moduleId, query);
        }

        public ClientResponse<Dimension> GetDimension(Guid workspaceID, Guid modelId, long moduleId, long dimensionId, CancellationToken token)
        {
            return GetQuatavioServiceClient(workspaceID).GetDimension(workspaceID, modelId, moduleId, dimensionId, token);
        }

        public ClientResponse<List<DimensionMember>> GetDimensionMembers(Guid workspaceID, Guid modelId, long moduleId, long dimensionId, CancellationToken token)
        {
            return GetQuatavioServiceClient(workspaceID).GetDimensionMembers(workspaceID, modelId, moduleId, dimensionId, token);
        }

        public ClientResponse<List<Dimension>> GetDimensions(Guid workspaceID, Guid modelId, long moduleId, CancellationToken token)
        {
            return GetQuatavioServiceClient(workspaceID).GetDimensions(workspaceID, modelId, moduleId, token);
        }

        public ClientResponse<List<LineItem>> GetLineItems(Guid workspaceID, Guid modelId, long moduleId, CancellationToken token)
        {
            return GetQuatavioServiceClient(workspaceID).GetLineItems(workspaceID, modelId, moduleId, token);
        }

        public ClientResponse<QueryResult> GetQueryResult(Guid workspaceID, Guid modelId, long moduleId, Guid queryId)
        {
            return GetQuatavioServiceClient(workspaceID).GetQueryResult(workspaceID, modelId, moduleId, queryId);
        }

        public ClientResponse<QueryResults> GetQueryResults(Guid workspaceID, Guid modelId, long moduleId, Guid queryId)
        {
            return GetQuatavioServiceClient(workspaceID).GetQueryResults(workspaceID, modelId, moduleId, queryId);
        }

        public ClientResponse<QueryResult> RunQuery(Guid workspaceID, Guid modelId, long moduleId, Query query, CancellationToken cancellationToken = default(CancellationToken))
        {
            return GetQuatavioServiceClient(workspaceID).RunQuery(workspaceID, modelId, moduleId, query, cancellationToken);
        }

        public ClientResponse<RefreshStatus> RefreshModule(Guid worksapceId, Guid modelId, long moduleId, CancellationToken token)
        {
            return GetQuatavioServiceClient(worksapceId).RefreshModule(worksapceId, modelId, moduleId, token);
        }

        /// <summary>
        /// Returns the default client when no id is given, the map is null, or the id is unmapped.
        /// Otherwise the client for the mapped URL is created on first use and reused afterwards.
        /// So workspaces on the same URL share one client, and a URL equal to the default URL
        /// reuses the default client. Example: workspaces A and B mapped to the same URL cause a
        /// single factory call.
        /// </summary>
        private IQuatavioServiceClient GetQuatavioServiceClient(Guid? workspaceID = null)
        {
            if (workspaceID == null || this.serverAddresses?.ContainsKey(workspaceID.Value) != true)
            {
                return servers[this.DefaultQuatavioServiceClientUrl];
            }

            var uri = serverAddresses[workspaceID.Value];
            if (!this.servers.ContainsKey(uri))
            {
                var client = quatavioServiceClientFactory(uri);
                // The token and cookies are applied before the client is cached, so the first
                // request through it carries the same token and cookies as requests to other
                // servers.
                client.SetAuthentication(authenticationToken);
                foreach (var cookie in this.cookieDictionary)
                {
                    client.AddCookie(cookie.Key, cookie.Value);
                }
                this.servers.Add(uri, client);
            }
            return servers[uri];
        }
    }
}
