/*
 * Joins query start, status polling and Guid-keyed paged reading of cell errors with a write-back
 * call that returns a completion flag and errors, optionally reporting progress.
 */
using Dorrilia.Plugins.Business.Repository;
using Dorrilia.Plugins.Data;
using Dorrilia.Plugins.Data.Models;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Dorrilia.Plugins.Business.Interfaces
{
    public interface IBoundPagedWriteBackRepository : IQSRRepository<CellError>, IPaginatedReader<Guid, CellError>
    {
        Task<(bool IsComplete, CellError[] Errors)> WriteBackAsync(CancellationToken cancellationToken = default, IProgress<RefreshProgressState> reportProgress = null);
    }
}
