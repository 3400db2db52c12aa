/*
 * Starts a query and returns its Guid, lets callers poll that query's status by the Guid, and
 * inherits paged reading of results of type T.
 */
using Dorrilia.Plugins.Data;
using Dorrilia.Plugins.Data.Models;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Dorrilia.Plugins.Business.Repository
{
    public interface IQSRRepository<T> : IPaginatedReader<Guid, T>
    {
        Task<Guid> Query(CancellationToken cancellationToken = default);
        Task<QueryStatus> GetStatus(Guid queryID, CancellationToken cancellationToken = default);
    }
}
