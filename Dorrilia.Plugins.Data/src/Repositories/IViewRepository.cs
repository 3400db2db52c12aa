/*
 * Describes access to one view, addressed by workspace, model, module and view IDs, which every
 * method takes. It can return the view's definition, or start a query that returns a Guid. The
 * status method and the cell-reading method both take that Guid as their query ID, and cells
 * stream back as an observable paged by skip and take.
 */
using Dorrilia.Plugins.Data.Models;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Dorrilia.Plugins.Data.Repositories
{
	public interface IViewRepository : IPaginatedReader<Guid, Guid, long, long, Guid, CellData>
    {
        Task<ViewDefinition> GetInfo(Guid workspaceID, Guid modelID, long moduleID,
            long viewID, IEnumerable<long> selectedPageMemberIDs = null,
            CancellationToken cancellationToken = default(CancellationToken));

        Task<ViewDefinition> Read(Guid workspaceID, Guid modelID, long moduleID, long viewID,
            IEnumerable<long> selectedPageMemberIDs = null,
            CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Unlike GetInfo and the definition Read, selectedPageMemberIDs has no default here, so
        /// every caller must pass it explicitly, even if only as null.
        /// </summary>
        Task<Guid> Query(Guid workspaceID, Guid modelID, long moduleID, long viewID,
            IEnumerable<long> selectedPageMemberIDs, ViewRequest viewRequest,
            CancellationToken cancellationToken = default(CancellationToken));

        Task<QueryStatus> GetStatus(Guid workspaceID, Guid modelID, long moduleID, long viewID,
            Guid viewQueryID, CancellationToken cancellationToken = default(CancellationToken));

        IObservable<CellData> Read(Guid workspaceID, Guid modelID, long moduleID, long viewID,
            Guid viewQueryID, uint skip = 0, uint? take = null,
            CancellationToken cancellationToken = default(CancellationToken));
    }
}
