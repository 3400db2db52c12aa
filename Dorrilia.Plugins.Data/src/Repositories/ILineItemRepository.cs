/*
 * Declares reads that return line items for one module as observable sequences, optionally
 * narrowed by a view and selected page IDs. Each partial part inherits IPaginatedReader with
 * generic arguments that match its Read keys in order, and pairs a token-only overload with a
 * skip/take overload.
 */
using Dorrilia.Plugins.Data.Models;
using System;
using System.Collections.Generic;
using System.Threading;

namespace Dorrilia.Plugins.Data.Repositories
{
    /// <summary>
    /// Line item repository interface with generated logic.
    /// </summary>
    public partial interface ILineItemRepository : IPaginatedReader<Guid, Guid, long, LineItem>
    {        
        IObservable<LineItem> Read(
            Guid workspaceID,
            Guid modelID,
            long moduleID,
            CancellationToken cancellationToken
        );

        /// <summary>
        /// skip defaults to 0, take to null and the token to CancellationToken.None, so only the
        /// three keys are required.
        /// </summary>
        IObservable<LineItem> Read(
            Guid workspaceID,
            Guid modelID,
            long moduleID,
            uint skip = default,
            uint? take = default,
            CancellationToken cancellationToken = default
        );
    }

    /// <summary>
    /// Line item repository interface with with custom logic.
    /// </summary>
    public partial interface ILineItemRepository : IPaginatedReader<Guid, Guid, long, long, IEnumerable<long>, LineItem>
    {
        IObservable<LineItem> Read(
            Guid workspaceID,
            Guid modelID,
            long moduleID,
            long viewID,
            IEnumerable<long> selectedPagesIDs,
            CancellationToken cancellationToken
        );

        /// <summary>
        /// The view and page keys have no defaults, so this paging form always needs them.
        /// </summary>
        IObservable<LineItem> Read(
            Guid workspaceID,
            Guid modelID,
            long moduleID,
            long viewID,
            IEnumerable<long> selectedPagesIDs,
            uint skip = default,
            uint? take = default,
            CancellationToken cancellationToken = default
        );
    }
}
