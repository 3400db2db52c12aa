/*
 * Adapts an ICellDataRepository to the connection-free IQSRRepository and IPaginatedReader shapes.
 * It takes the workspace, model and module IDs from the single QueryConnection given at
 * construction. Each method forwards to the wrapped repository with those IDs. Callers first run
 * Query, then pass the returned query ID to GetStatus to poll it and to Read to stream the cells.
 */
using Dorrilia.Integrations.Connection;
using Dorrilia.Plugins.Data;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Data.Repositories;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;

namespace Dorrilia.Plugins.Business.Repository
{
    [ExcludeFromCodeCoverage]
    public class BoundCellDataRepository : IQSRRepository<CellData>, IPaginatedReader<Guid,CellData>
    {
        private ICellDataRepository cellDataRepository;
        /// <summary>
        /// Typed as QueryConnection because Query needs ToQueryRequest to build the request body.
        /// </summary>
        private QueryConnection connection;

        public BoundCellDataRepository(ICellDataRepository cellDataRepository, QueryConnection connection)
        {
            this.cellDataRepository = cellDataRepository;
            this.connection = connection;
        }

        /// <summary>
        /// The query request is rebuilt from the connection on every call. The returned ID is what
        /// GetStatus and Read expect.
        /// </summary>
        public Task<Guid> Query(CancellationToken cancellationToken = default(CancellationToken))
        {
            return cellDataRepository.Query(connection.WorkspaceID, connection.ModelID, connection.ModuleID, connection.ToQueryRequest(), cancellationToken);
        }
             
        public Task<QueryStatus> GetStatus(Guid queryID, CancellationToken cancellationToken = default(CancellationToken))
        {
            return cellDataRepository.GetStatus(connection.WorkspaceID, connection.ModelID, connection.ModuleID, queryID, cancellationToken);
        }

        /// <summary>
        /// skip and take page the results. A null take leaves the count to the wrapped repository.
        /// </summary>
        public IObservable<CellData> Read(Guid queryID, uint skip = 0, uint? take = default, CancellationToken cancellationToken = default)
        {
            return cellDataRepository.Read(connection.WorkspaceID, connection.ModelID, connection.ModuleID, queryID, skip, take, cancellationToken);
        }
    }
}
