/*
 * Forwards view operations to the wrapped IViewRepository, taking the workspace, model, module and
 * view IDs from a stored ViewConnection. As an IQSRRepository of CellData, it exposes Query,
 * GetStatus and Read(queryID), all keyed by the query ID that Query returns.
 */
using Dorrilia.Integrations.Connection;
using Dorrilia.Plugins.Data;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Data.Repositories;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Dorrilia.Plugins.Business.Repository
{
    /// <summary>
    /// Works with <see cref="IViewRepository"/> to provide a view repository that is bound to an <see cref="ViewConnection"/>
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class BoundViewRepository : IQSRRepository<CellData>
    {
        /// <summary>
        /// Neither reference is null-checked. The connection is read on every call, and
        /// ToViewRequest is called again each time it is needed.
        /// </summary>
        private IViewRepository viewRepository;
        private ViewConnection connection;

        public BoundViewRepository(IViewRepository viewRepository, ViewConnection connection)
        {
            this.viewRepository = viewRepository;
            this.connection = connection;
        }

        /// <summary>
        /// GetInfo and Read below pass only the selected page members taken from the connection's
        /// view request.
        /// </summary>
        public Task<ViewDefinition> GetInfo(CancellationToken cancellationToken = default(CancellationToken)) => viewRepository.GetInfo(connection.WorkspaceID, connection.ModelID, connection.ModuleID, connection.ViewID, selectedPageMemberIDs: connection.ToViewRequest().PageMembersSelected, cancellationToken: cancellationToken);
        public Task<ViewDefinition> Read(CancellationToken cancellationToken = default(CancellationToken)) => viewRepository.Read(connection.WorkspaceID, connection.ModelID, connection.ModuleID, connection.ViewID, selectedPageMemberIDs: connection.ToViewRequest().PageMembersSelected, cancellationToken: cancellationToken);
        /// <summary>
        /// Sends the IDs of the active page member for each dimension together with the full view
        /// request.
        /// </summary>
        public Task<Guid> Query(CancellationToken cancellationToken = default(CancellationToken)) => viewRepository.Query(connection.WorkspaceID, connection.ModelID, connection.ModuleID, connection.ViewID, connection.ActivePageMemberByDimID.Values.Select(x => x.ID), connection.ToViewRequest(), cancellationToken);
        /// <summary>
        /// Reports the status of a query by the ID that Query returned.
        /// </summary>
        public Task<QueryStatus> GetStatus(Guid queryID, CancellationToken cancellationToken = default(CancellationToken)) => viewRepository.GetStatus(connection.WorkspaceID, connection.ModelID, connection.ModuleID, connection.ViewID, queryID, cancellationToken);
        /// <summary>
        /// Streams the cells for queryID, paged by skip and take.
        /// </summary>
        public IObservable<CellData> Read(Guid queryID, uint skip = 0, uint? take = default(uint?), CancellationToken cancellationToken = default(CancellationToken)) => viewRepository.Read(connection.WorkspaceID, connection.ModelID, connection.ModuleID, connection.ViewID, queryID, skip, take, cancellationToken);
    }
}
