/*
 * Declares a contract for starting a query, which returns a Guid, and for checking that query's
 * status later by passing the same Guid back.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using Dorrilia.Plugins.Data;
using Dorrilia.Plugins.Data.Models;

namespace Dorrilia.Plugins.Business.Repository {
	public interface IQSRRepository : IPaginatedReader<Guid, CellData> {
        Task<Guid> Query(CancellationToken cancellationToken = default);

        Task<QueryStatus> GetStatus(Guid queryID, CancellationToken cancellationToken = default);
    }
}
