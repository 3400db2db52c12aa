/*
 * Binds a cell data repository to one workspace, model and module, so that callers pass only the
 * arguments for the query itself. Each method forwards its call unchanged, putting the three
 * stored identifiers in front. Query returns a Guid, and GetStatus and both Read overloads take
 * that Guid as their queryID.
 */
using Dorrilia.Plugins.Data.Repositories;

// This is a convenience class: methods to access cell data require a plethora of parameters
// that have already been recorded in DorriliaConnection
// If you find this isn't useful for your case, you can always use the raw repository
namespace Dorrilia.Plugins.Business.BoundRepositories
{
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public class BoundCellDataRepository
    {
        /// <summary>
        /// Every call is forwarded to this repository; the wrapper adds no caching or checks of its
        /// own.
        /// </summary>
        private ICellDataRepository cellDataRepository;
        /// <summary>
        /// Fixed at construction and passed as the leading arguments of every call, in the order
        /// workspace, model, module.
        /// </summary>
        private System.Guid workspaceID;
        private System.Guid modelID;
        private long moduleID;

        public BoundCellDataRepository(ICellDataRepository cellDataRepository, System.Guid workspaceID,
            System.Guid modelID, long moduleID)
        {
            this.cellDataRepository = cellDataRepository;

            this.workspaceID = workspaceID;
            this.modelID = modelID;
            this.moduleID = moduleID;
        }

        public System.Threading.Tasks.Task<Data.Models.QueryStatus> GetStatus(System.Guid queryID,
            System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            return cellDataRepository.GetStatus(workspaceID, modelID, moduleID, queryID, cancellationToken);
        }

        public System.Threading.Tasks.Task<System.Guid> Query(Data.Models.QueryRequest requestBody,
            System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            return cellDataRepository.Query(workspaceID, modelID, moduleID, requestBody, cancellationToken);
        }

        /// <summary>
        /// This overload has no default for the token, so a call with only a query ID binds to the
        /// overload below, with skip 0 and take null.
        /// </summary>
        public System.IObservable<Data.Models.CellData> Read(System.Guid queryID,
            System.Threading.CancellationToken cancellationToken)
        {
            return cellDataRepository.Read(workspaceID, modelID, moduleID, queryID, cancellationToken);
        }

        /// <summary>
        /// Skip and take are passed through as given; a null take leaves the limit to the
        /// underlying repository.
        /// </summary>
        public System.IObservable<Data.Models.CellData> Read(System.Guid queryID, uint skip = 0, uint? take = null,
            System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            return cellDataRepository.Read(workspaceID, modelID, moduleID, queryID, skip, take, cancellationToken);
        }

        /// <summary>
        /// Starts from a request body rather than a query ID. The default pageSize of 25000 and the
        /// tuple of two longs and an observable of cell data lists are passed through as is.
        /// </summary>
        public System.Threading.Tasks.Task<System.Tuple<long, long, System.IObservable<System.Collections.Generic.IList<Data.Models.CellData>>>> ReadParallel(Data.Models.QueryRequest requestBody, uint pageSize = 25000, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            return cellDataRepository.ReadParallel(workspaceID, modelID, moduleID, requestBody, pageSize, cancellationToken);
        }
    }
}
