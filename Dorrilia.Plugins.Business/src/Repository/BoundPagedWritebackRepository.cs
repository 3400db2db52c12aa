/*
 * Builds one paged mutation request from cell value changes and exposes Query, GetStatus and Read
 * for it against a fixed workspace, model and module. WriteBack awaits ReadParallel for a read
 * request and collects the cell errors it streams. It then completes with those errors or throws
 * WriteBackException, depending on the query code. The instance method runs WriteBack on itself,
 * which works because the class is the IQSRRepository of CellError that WriteBack reads.
 */
using Dorrilia.CoreLib.Reactive;
using Dorrilia.Plugins.Business.Exceptions;
using Dorrilia.Plugins.Business.Interfaces;
using Dorrilia.Plugins.Data;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Data.Repositories;
using Dorrilia.Spreadsheet.Excel.Cell;
using Dorrilia.Spreadsheet.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;

namespace Dorrilia.Plugins.Business.Repository
{
    public class BoundPagedWritebackRepository : IBoundPagedWriteBackRepository
    {
        private readonly IPagedWritebackRepository writebackRepo;
        private readonly PagedMutationRequest mutation;
        private Guid _workspaceId;
        private Guid _modelId;
        private long _moduleId;

        /// <summary>
        /// MutationCells is a deferred LINQ projection over mutations. Old and new values are
        /// therefore converted with each change's TypeId whenever the request is enumerated, not
        /// here.
        /// </summary>
        public BoundPagedWritebackRepository(IPagedWritebackRepository writebackRepo, Guid workspaceId, Guid modelId, long moduleId, IEnumerable<long> dimensions, IEnumerable<CellValueChange> mutations)
        {
            this.writebackRepo = writebackRepo;
            _workspaceId = workspaceId;
            _modelId = modelId;
            _moduleId = moduleId;
            this.mutation = new PagedMutationRequest
            {
                Dimensions = dimensions,
                MutationCells = mutations
                .Select(v => new PagedMutationCell
                {
                    DimensionMembers = v.DimensionMembersIds.Set,
                    OldValue = CellToQUATAVIOValueConverter.Convert(v.TypeId, v.OldValue),
                    NewValue = CellToQUATAVIOValueConverter.Convert(v.TypeId, v.NewValue)
                })
            };
        }

        /// <summary>
        /// Streams the cell errors for queryID, paged by skip and take.
        /// </summary>
        public IObservable<CellError> Read(Guid queryID, uint skip = 0, uint? take = null, CancellationToken cancellationToken = default) =>
            writebackRepo.Read(_workspaceId, _modelId, _moduleId, queryID, skip, take, cancellationToken);

        /// <summary>
        /// Submits the same prebuilt mutation request on every call and returns its query ID.
        /// </summary>
        public Task<Guid> Query(CancellationToken cancellationToken = default) =>
            writebackRepo.Query(_workspaceId, _modelId, _moduleId, mutation, cancellationToken);

        public Task<QueryStatus> GetStatus(Guid queryID, CancellationToken cancellationToken = default) =>
            writebackRepo.GetStatus(_workspaceId, _modelId, _moduleId, queryID, cancellationToken);

        public async Task<(bool, CellError[])> WriteBackAsync(CancellationToken cancellationToken = default, IProgress<RefreshProgressState> reportProgress = null)
        {
            return await WriteBack(this, cancellationToken, reportProgress);
        }

        /// <summary>
        /// Returns (false, empty) if cancellation was requested once the read request arrived.
        /// Returns (true, empty) if the query code already reports the mutation result as
        /// available. Otherwise it returns the errors streamed by the read.
        /// </summary>
        public static async Task<(bool, CellError[])> WriteBack(IQSRRepository<CellError> cellDataRepo, CancellationToken cancellationToken = default, IProgress<RefreshProgressState> reportProgress = null)
        {
            var taskSource = new TaskCompletionSource<(bool, CellError[])>();

            //Get subscription read request
            var subscription = cellDataRepo.ReadParallel(recursionCounter: 600, cancellationToken: cancellationToken);
            // The object from ReadParallel is awaited here for the read request and is disposed at
            // the end.
            var cellDataReadRequest = await subscription;

            if (cancellationToken.IsCancellationRequested)
            {
                return (false, new CellError[] { });
            }

            //Subscribe to the observable source and process the chunks
            var resultSet = new List<CellError>();
            var index = 0;
            // Aims at about 25 progress reports. With 1000 cells the interval is 40, so every 40th
            // item reports, while 25 or fewer cells report on each item.
            var notificationInterval = cellDataReadRequest.cellCount <= 25 ? 1 : cellDataReadRequest.cellCount / 25;

            if (cellDataReadRequest.QueryCode != QueryCode.MutationResultAvailable)
            {
                // Items may arrive concurrently, so the counter is incremented atomically and the
                // list is locked.
                cellDataReadRequest.data.ParallelSubscribeSafe(Observer.Create<CellError>(cellData =>
                        {
                            if (reportProgress != null && Interlocked.Increment(ref index) % notificationInterval == 0)
                            {
                                reportProgress.Report(RefreshProgressState.RequestingMutationResult);
                            }
                            lock (resultSet) resultSet.Add(cellData);
                        }, error =>
                        {
                            //if an error happens here we need to raise it so it can be caught
                            taskSource.SetException(error);
                        }, () =>
                        {
                            // QueryCode is read again at completion, so the outcome depends on its
                            // value once the stream ends. The exception carries the errors
                            // collected so far.
                            if (cellDataReadRequest.QueryCode != QueryCode.MutationResultAvailable)
                            {
                                taskSource.SetException(new WriteBackException(cellDataReadRequest.QueryCode.Value, resultSet));
                            }
                            else
                            {
                                taskSource.SetResult((true, resultSet.ToArray()));
                            }
                        }));
            }
            else
            {
                taskSource.SetResult((true, new CellError[] { }));
            }

            // An exception set on taskSource is rethrown here, and Result below is read only after
            // the task has completed.
            await taskSource.Task;
            subscription.Dispose();
            return taskSource.Task.Result;
        }
    }
}
