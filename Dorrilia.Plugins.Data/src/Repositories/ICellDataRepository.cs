/*
 * Runs cell queries on one module, identified by a workspace, a model and a module ID. Query sends
 * a request body and yields a Guid. GetStatus and Read take that Guid as queryID, so a query is
 * sent first, then its status is polled, then its cells are streamed. The paged Read also fulfils
 * the inherited four-argument IPaginatedReader.
 */
namespace Dorrilia.Plugins.Data.Repositories
{
    using Models;
    using System;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using System.Threading.Tasks;

    public interface ICellDataRepository :
    IPaginatedReader<Guid, Guid, long, Guid, CellData>
    {
        Task<Guid> Query(
            Guid workspaceID,
            Guid modelID,
            long moduleID,
            QueryRequest requestBody,
            CancellationToken cancellationToken = default
        );

        Task<QueryStatus> GetStatus(
            Guid workspaceID,
            Guid modelID,
            long moduleID,
            Guid queryID,
            CancellationToken cancellationToken = default
        );

        /// <summary>
        /// Lets a caller pass a token in the fifth position, where the paged overload would expect
        /// skip.
        /// </summary>
        IObservable<CellData> Read(
            Guid workspaceID,
            Guid modelID,
            long moduleID,
            Guid queryID,
            CancellationToken cancellationToken
        );


        /// <summary>
        /// Its signature matches the inherited paged Read, so it implements that member.
        /// </summary>
        IObservable<CellData> Read(
            Guid workspaceID,
            Guid modelID,
            long moduleID,
            Guid queryID,
            uint skip = 0,
            uint? take = null,
            CancellationToken cancellationToken = default
        );

    }
}
