using RestSharp;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Threading;  
using Dorrilia.Plugins.Data.Quatavio.Serialisation;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Data.Repositories;

namespace Dorrilia.Plugins.Data.Quatavio.Repositories
{
    /// <summary>
    /// Retrieve <see cref="LineItem"/> information from the Dorrilia data hub.
    /// </summary>
    public class LineItemRepository : ILineItemRepository, IPaginatedReader<Guid, Guid, long, LineItem>, IPaginatedReader<Guid, Guid, long, long, IEnumerable<long>, LineItem>
    {
        /// <summary>
        /// Called on each Read to get a client for the requested workspace.
        /// </summary>
        private readonly ClientFactory WorkspaceClientFactory;

        /// <summary>
        /// Initialises <see cref="LineItemRepository"/>.
        /// </summary>
        /// <param name="workspaceClientFactory">A function that produces a <see cref="IRestClient"/> for the Dorrilia data hub workspace.</param>
        public LineItemRepository(ClientFactory workspaceClientFactory) =>
            WorkspaceClientFactory = workspaceClientFactory ?? throw new ArgumentNullException(nameof(workspaceClientFactory));

        /// <summary>
        /// The path segment is lower case "lineitems" here, while the view route below uses
        /// "lineItems"; each is sent exactly as written.
        /// </summary>
        internal const string ModuleLineItemRelativeUrl = "workspaces/{0}/models/{1}/modules/{2}/lineitems";

        /// <summary>
        /// Builds an <see cref="IObservable{T}"/> that represents a sequence of
        /// <see cref="LineItem"/> obtained by parsing a Dorrilia Data Hub LineItemResponse response body incrementally.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public IObservable<LineItem> Read(Guid workspaceID, Guid modelID, long moduleID, CancellationToken cancellationToken) =>
            Read(workspaceID, modelID, moduleID, skip: 0, cancellationToken: cancellationToken);

        /// <summary>
        /// Builds an <see cref="IObservable{T}"/> that represents a sequence of
        /// <see cref="LineItem"/> obtained by parsing a Dorrilia Data Hub LineItemResponse response body incrementally.
        /// </summary>
        public IObservable<LineItem> Read(Guid workspaceID, Guid modelID, long moduleID, uint skip = default, uint? take = default, CancellationToken cancellationToken = default)
        {
            // The workspace ID picks the client and also appears in the path, so the two always
            // agree.
            var client = WorkspaceClientFactory(workspaceID);
            // The model Guid is formatted upper case without hyphens, and the workspace Guid lower
            // case without hyphens.
            var relativeURI = string.Format(ModuleLineItemRelativeUrl, workspaceID.ToString("N"), modelID.ToString("N").ToUpperInvariant(), moduleID);

            // Paging starts at skip; a null take leaves the page count to the paging helper.
            return client.PaginatedGet<Models.LineItem>(relativeURI, skip, take, cancellationToken);
        }

        /// <summary>
        /// Placeholders are workspace, model, module and view.
        /// </summary>
        internal const string ViewLineItemRelativeUrl = "workspaces/{0}/models/{1}/modules/{2}/views/{3}/lineItems";

        /// <summary>
        /// Builds an <see cref="IObservable{T}"/> that represents a sequence of
        /// <see cref="LineItem"/> obtained by parsing a Dorrilia Data Hub LineItemResponse response body incrementally.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public IObservable<LineItem> Read(Guid workspaceID, Guid modelID, long moduleID, long viewID, IEnumerable<long> selectedPagesIDs, CancellationToken cancellationToken) =>
            Read(workspaceID, modelID, moduleID, viewID, selectedPagesIDs, skip: 0, cancellationToken: cancellationToken);

        /// <summary>
        /// Builds an <see cref="IObservable{T}"/> that represents a sequence of
        /// <see cref="LineItem"/> obtained by parsing a Dorrilia Data Hub LineItemResponse response body incrementally.
        /// </summary>
        public IObservable<LineItem> Read(Guid workspaceID, Guid modelID, long moduleID, long viewID, IEnumerable<long> selectedPagesIDs, uint skip = default, uint? take = default, CancellationToken cancellationToken = default)
        {
            var client = WorkspaceClientFactory(workspaceID);
            // Uses the same Guid formatting as the module route, so both routes address the same
            // model.
            var viewUri = string.Format(ViewLineItemRelativeUrl, workspaceID.ToString("N"), modelID.ToString("N").ToUpperInvariant(), moduleID, viewID);

            // A null page list stays null; otherwise it is copied to an array once, when the call
            // is made.
            return client.PaginatedGet<Models.LineItem>(viewUri, selectedPagesIDs?.ToArray(), skip, take, cancellationToken);
        }
    }
}
