using Dorrilia.Plugins.Data.Models;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Dorrilia.Plugins.Data.Repositories
{
    /// <summary>
    /// Exposes Paged Queries
    /// </summary>
    public interface IPagedWritebackRepository : IPaginatedReader<Guid, Guid, long, Guid, CellError>
    {
        /// <summary>
        ///  Initiate a paged mutation query.
        /// </summary>
        /// <param name="workspaceID">GUID of a workspace</param>
        /// <param name="modelID">GUID of a model</param>
        /// <param name="moduleID">ID of a model module</param>
        /// <param name="mutationRequest">Header parameters of a mutation query</param>
        /// <param name="cancellationToken"></param>
        /// <returns> GUID of created query</returns>
        Task<Guid> Query(Guid workspaceID, Guid modelID, long moduleID, PagedMutationRequest mutationRequest, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Initiate a paged mutation query.
        /// </summary>
        /// <param name="workspaceID">GUID of a workspace</param>
        /// <param name="modelID">GUID of a model</param>
        /// <param name="moduleID">ID of a model module</param>
        /// <param name="mutationRequest">Header parameters of a mutation query</param>
        /// <param name="partitionSize"></param>
        /// <param name="maxDegreeOfParallelism"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<Guid> Query(Guid workspaceID, Guid modelID, long moduleID, PagedMutationRequest mutationRequest, int partitionSize, int maxDegreeOfParallelism, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Gets the status of a paged mutation query by its GUID.
        /// </summary>
        /// <param name="workspaceID">GUID of a workspace</param>
        /// <param name="modelID">GUID of a model</param>
        /// <param name="moduleID">ID of a model module</param>
        /// <param name="mutationQueryID">GUID of a mutation query </param>
        /// <param name="cancellationToken"></param>
        /// <returns>The <see cref="QueryStatus"/> object type</returns>
        Task<QueryStatus> GetStatus(Guid workspaceID, Guid modelID, long moduleID, Guid mutationQueryID, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Reads the results of a paged mutation query by its GUID.
        /// </summary>
        /// <param name="workspaceID">GUID of a workspace</param>
        /// <param name="modelID">GUID of a model</param>
        /// <param name="moduleID">ID of a model module</param>
        /// <param name="mutationQueryID">GUID of a mutation query </param>
        /// <param name="cancellationToken"></param>
        /// <returns>IObserable of CellError</returns>
        IObservable<CellError> Read(Guid workspaceID, Guid modelID, long moduleID, Guid mutationQueryID, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Reads the results of a paged mutation query by its GUID.
        /// </summary>
        /// <param name="workspaceID">GUID of a workspace</param>
        /// <param name="modelID">GUID of a model</param>
        /// <param name="moduleID">ID of a model module</param>
        /// <param name="mutationQueryID">GUID of a mutation query </param>
        /// <param name="skip">page number of the data being returned</param>
        /// <param name="take">page size of the data being returned</param>
        /// <param name="cancellationToken"></param>
        /// <returns>observable of CellError</returns>
        IObservable<CellError> Read(Guid workspaceID, Guid modelID, long moduleID, Guid mutationQueryID, uint skip = 0, uint? take = null, CancellationToken cancellationToken = default(CancellationToken));

    }
}
