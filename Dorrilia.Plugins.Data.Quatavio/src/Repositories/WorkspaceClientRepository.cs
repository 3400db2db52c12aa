using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Data.Repositories;
using RestSharp;

namespace Dorrilia.Plugins.Data.Quatavio.Repositories
{
    /// <summary> Defines a <see cref="WorkspaceRepository"/> that interacts with
    /// a specific <see cref="IRestClient"/> designated by a given workspace. </summary>
    public class WorkspaceClientRepository : WorkspaceRepository
    {
        /// <summary>
        /// Appended to each data center's base URL to form the API root, so it must not be blank.
        /// </summary>
        private readonly string QuatavioUrlPart;
        private readonly Dictionary<Guid, string> WorkspacesUrls;
        /// <summary>
        /// Keyed by full URL so workspaces sharing a data center share one client; Lazy defers
        /// creating the client and its token subscription until first use.
        /// </summary>
        private readonly Dictionary<string, Lazy<IRestClient>> WorkspaceClients;
        private readonly Func<string, IRestClient> ClientFactory;
        private readonly IObservable<AuthenticationToken> TokenStream;
        /// <summary>
        /// Set before the read finishes, so a concurrent GetWorkspaceClient will not start a second
        /// listing.
        /// </summary>
        private bool hasRead;
        /// <summary>
        /// The listing started by the first GetWorkspaceClient call, which later calls wait for.
        /// </summary>
        private Task listing = Task.CompletedTask;

        /// <summary>Initialises a new instance of the <see cref="WorkspaceClientRepository"/>
        /// with the specified default rest client and client factory.</summary>
        /// <param name="defaultClient">The rest client that enables interaction with the default server.</param>
        /// <param name="clientFactory">A function that generates a rest client from
        /// a custom server URL.</param>
        /// <param name="authenticationRepo">The source of new authentication tokens.</param>
        /// <param name="quatavioUrlPart">The ending of server base URLs that depends on the API version.</param>
        /// <exception cref="ArgumentNullException"><paramref name="defaultClient"/> is <c>null</c></exception>
        /// <exception cref="ArgumentNullException"><paramref name="clientFactory"/> is <c>null</c></exception>
        /// <exception cref="ArgumentNullException"><paramref name="authenticationRepo"/> is <c>null</c></exception>
        /// <exception cref="ArgumentNullException"><paramref name="quatavioUrlPart"/> is <c>null</c></exception>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="quatavioUrlPart"/> is empty or whitespace</exception>
        public WorkspaceClientRepository(IRestClient defaultClient, Func<string, IRestClient> clientFactory, IAuthenticationRepository authenticationRepo, string quatavioUrlPart)
            : base(defaultClient)
        {
            // Checked before use because the token stream is subscribed below.
            if (authenticationRepo == null) throw new ArgumentNullException(nameof(authenticationRepo));
            if (quatavioUrlPart == null) throw new ArgumentNullException(nameof(quatavioUrlPart));
            if (string.IsNullOrWhiteSpace(quatavioUrlPart)) throw new ArgumentOutOfRangeException(nameof(quatavioUrlPart));
            if (clientFactory == null) throw new ArgumentNullException(nameof(clientFactory));

            QuatavioUrlPart = quatavioUrlPart;
            ClientFactory = clientFactory;
            WorkspacesUrls = new Dictionary<Guid, string>();
            // The default client is pre-registered under its own base URL so a workspace on that
            // server reuses it.
            WorkspaceClients = new Dictionary<string, Lazy<IRestClient>>
            {
                [defaultClient.BaseUrl.OriginalString] = new Lazy<IRestClient>(()=> defaultClient)
            };

            TokenStream = authenticationRepo.TokenStream;
            // Each new token re-authenticates the default client, so tokens that arrive later are
            // applied as well.
            TokenStream.Subscribe(token => defaultClient.Authenticate(token));
        }

        /// <inheritdoc/>
        public override IObservable<Workspace> Read(CancellationToken cancellationToken)
            => Read(0, null, cancellationToken);

        /// <inheritdoc/>
        public override IObservable<Workspace> Read(uint skip = 0, uint? take = null, CancellationToken cancellationToken = default)
        {
            // Marks the listing as started so GetWorkspaceClient only triggers it once.
            hasRead = true;

            // Each workspace's data center is registered as it reaches the caller's subscription; a second
            // subscription of its own could complete the shared request before the caller subscribed, leaving the caller no items.
            return base.Read(skip, take, cancellationToken).Do(RegisterServer);
        }

        public async Task<IRestClient> GetWorkspaceClient(Guid workspaceID, CancellationToken cancellationToken = default)
        {
            // The first call waits for the whole listing, so routes are known before a client is
            // chosen. A call made while that listing runs waits for it to end, however it ends.
            if (!hasRead) await (listing = Read(cancellationToken).ToTask());
            else await Task.WhenAny(listing);

            // Unknown workspaces, or those without a data center URL, fall back to the default
            // client.
            return WorkspacesUrls.ContainsKey(workspaceID) ? WorkspaceClients[WorkspacesUrls[workspaceID]].Value : DefaultClient;
        }

        /// <summary>
        /// Drops all routes and clients, including the default entry; hasRead stays true, so no
        /// listing runs again until Read is called.
        /// </summary>
        public void Clear()
        {
            WorkspacesUrls.Clear();
            WorkspaceClients.Clear();
        }

        private void RegisterServer(Workspace workspace)
        {
            // Workspaces without a data center URL are left unmapped and use the default client.
            if (workspace.DataCenter == null || string.IsNullOrEmpty(workspace.DataCenter.Url)) return;

            var dataCenterUrl = workspace.DataCenter.Url + QuatavioUrlPart;
            // A later listing overwrites the workspace's route.
            WorkspacesUrls[workspace.ID] = dataCenterUrl;

            if (!WorkspaceClients.ContainsKey(dataCenterUrl)) WorkspaceClients[dataCenterUrl] = new Lazy<IRestClient>(() =>
            {
                var client = ClientFactory(dataCenterUrl);
                // The subscription is made only when the client is first created, so tokens issued
                // before that are not replayed unless the stream replays them.
                TokenStream.Subscribe(token => client.Authenticate(token));
                return client;
            });
        }
    }
}
