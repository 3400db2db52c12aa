using Dorrilia.Integrations.Connection;
using Dorrilia.Plugins.Data;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Data.Repositories;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Dorrilia.Plugins.Business.Repository
{ 
    [ExcludeFromCodeCoverage]
    public static class Extensions
    {
        /// <summary>
        /// Finds one dimension of the module by its id (null when the module has no such dimension).
        /// </summary>
        public static Task<Dimension> GetDimensionById(this IDimensionRepository dimensionRepo, Guid workspaceID, Guid modelID, long moduleID, long dimensionId, CancellationToken cancellationToken)
        {
            return System.Reactive.Threading.Tasks.TaskObservableExtensions.ToTask(System.Reactive.Linq.Observable.FirstOrDefaultAsync(dimensionRepo.Read(workspaceID, modelID, moduleID, cancellationToken), dimension => dimension.ID == dimensionId), cancellationToken);
        }

        /// <summary>
        /// Return a new BoundModelRepository based off this IModelRepository
        /// </summary>
        /// <param name="modelRepo"></param>
        /// <param name="connection"></param>
        /// <returns></returns>
        public static BoundModelRepository BindTo(this IModelRepository modelRepo, DorriliaConnection connection)
        {
            return new BoundModelRepository(modelRepo, connection);
        }

        /// <summary>
        /// Return a new BoundModuleRepository based off this IModuleRepository
        /// </summary>
        /// <param name="moduleRepo"></param>
        /// <param name="connection"></param>
        /// <returns></returns>
        public static BoundModuleRepository BindTo(this IModuleRepository moduleRepo, DorriliaConnection connection)
        {
            return new BoundModuleRepository(moduleRepo, connection);
        }

        /// <summary>
        /// Return a new BoundDimensionRepository based off this IDimensionRepository
        /// </summary>
        /// <param name="dimensionMemberRepo"></param>
        /// <param name="connection"></param>
        /// <returns></returns>
		public static BoundDimensionRepository BindTo(this IDimensionRepository dimensionMemberRepo, DorriliaConnection connection)
		{ 
			return new BoundDimensionRepository(dimensionMemberRepo, connection);
		}

        /// <summary>
        /// Return a new BoundDimensionMemberRepository based off this IDimensionMemberRepository
        /// </summary>
        /// <param name="dimensionMemberRepo"></param>
        /// <param name="connection"></param>
        /// <returns></returns>
		public static BoundDimensionMemberRepository BindTo(this IDimensionMemberRepository dimensionMemberRepo, DorriliaConnection connection)
		{ 
			return new BoundDimensionMemberRepository(dimensionMemberRepo, connection);
		}
		
		/// <summary>
		/// Return a new BoundCellDataRepository based off this ICellDataRepository
		/// </summary>
		/// <param name="cellDataRepository"></param>
		/// <param name="connection"></param>
		/// <returns></returns> 
		public static BoundCellDataRepository BindTo(this ICellDataRepository cellDataRepository, QueryConnection connection)
		{
			return new BoundCellDataRepository(cellDataRepository, connection);
		}

        /// <summary>
        /// Return a new BoundLineItemRepository based off this ILineItemRepository
        /// </summary>
        /// <param name="lineItemRepository"></param>
        /// <param name="connection"></param>
        /// <returns></returns>
        public static BoundLineItemRepository BindTo(this ILineItemRepository lineItemRepository, DorriliaConnection connection)
        {
            return new BoundLineItemRepository(lineItemRepository, connection); 
        }

        /// <summary>
        /// Return a new BoundViewRepository based off this IViewRepository
        /// </summary>
        /// <param name="viewRepository"></param>
        /// <param name="connection"></param>
        /// <returns></returns>
        public static BoundViewRepository BindTo(this IViewRepository viewRepository, ViewConnection connection)
        { 
            return new BoundViewRepository(viewRepository, connection);
        }
		
		/// <summary>
		/// Status message text that marks a partially completed query as blocked by still-open
		/// tasks, which leads to a full retry.
		/// </summary>
		private const string InProgressMessage = "WAIT_FOR_ALL_TASKS_OPEN";

        /// <summary>
        /// Caps status polls at 600. With the 510 ms sleep this is roughly five minutes per query,
        /// and the same value is the default retry budget.
        /// </summary>
        private const int MaxRepeats = 600;

        /// <summary>
        /// Generic function to request all cells / cellerrors from a repo and asynchronously stream all the data
        /// </summary>
        /// <param name="repo"></param>
        /// <param name="pageSize"></param>
        /// <param name="cancellationToken"></param>
        /// <param name="recursionCounter">Used to ensure we don't fall into an infinite recursive loop when scripted actions are ongoing</param>
        /// <returns>A tuple containing the cell count and the cells themselves, if they exist</returns>
        public static async Task<(long cellCount, long cellTotalCount, IObservable<IList<T>> data, QueryCode? QueryCode)> ReadParallel<T>(this IQSRRepository<T> repo, uint pageSize = 25_000, CancellationToken cancellationToken = default(CancellationToken), int recursionCounter = MaxRepeats)
        {
            if (repo == null) { throw new ArgumentNullException(nameof(repo)); }

            bool isLookingForErrors = typeof(T) == typeof(CellError);
            // Each call, including each retry, starts a new query and polls only that query's id.
            Guid queryID = await repo.Query(cancellationToken);

            QueryStatus defaultStatus = null;
            int repeats = 0;
            do
            {
                // The first pass checks status at once; later passes sleep first, so the first
                // check has no delay.
                if (defaultStatus != null)
                {
                    // This blocks the thread rather than awaiting, and cancellation is only seen
                    // between polls.
                    System.Threading.Thread.Sleep(510);
                    repeats++;
                }

                defaultStatus = await repo.GetStatus(queryID, cancellationToken);

            } while (defaultStatus != null && defaultStatus.QueryCode == QueryCode.Waiting && !cancellationToken.IsCancellationRequested && repeats < MaxRepeats);

            if (defaultStatus != null && defaultStatus.QueryCode == QueryCode.PartiallyCompleted)
            {
                // Starts a new query and polls again, at most recursionCounter times. Each retry
                // can poll up to 600 more times.
                if (defaultStatus.Messages?.Any(message => message?.Contains(InProgressMessage) ?? false) == true && recursionCounter > 0)
                {
                    // Likely hitting some conflicts with scripted actions; so in this edge case we check again
                    // We allow for a revolving door open time, but avoid too much within Integrations so not to hold up the application
                    return await ReadParallel(repo, pageSize, cancellationToken, recursionCounter - 1);
                }
            }

            // Cell error reads go on with any status. Cell data reads need a QueryCode of 0, and a
            // null status or a still-Waiting status after timeout throws here.
            if (!isLookingForErrors)
            {
                if ((int?)defaultStatus?.QueryCode != 0)
                {
                    throw new System.Net.WebException($"QueryCode was {defaultStatus?.QueryCode.ToString() ?? "null"}");
                }
            }

            // For cell errors a null status is not caught above and would throw
            // NullReferenceException here.
            long cellCount = isLookingForErrors ? defaultStatus.CellErrorCount : defaultStatus.CellDataCount;
            // The count is narrowed to uint for paging. A count above uint.MaxValue would wrap
            // around.
            var data = repo.ReadParallelUnorderedBlock(queryID, (uint)cellCount, pageSize, cancellationToken);

            // The first value is the CellErrorCount or CellDataCount and the second is
            // CellTotalCount.
            return (cellCount, defaultStatus.CellTotalCount, data, defaultStatus.QueryCode);
        }
    } 
}
