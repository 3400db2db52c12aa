/*
 * Declares reads that return dimension members as observable sequences. The first part keys a read
 * by workspace, model, module and dimension, and the second part adds a view and selected page
 * IDs. Each partial part inherits IPaginatedReader with generic arguments that list its Read key
 * types in the same order.
 */
using Dorrilia.Plugins.Data.Models;
using System;
using System.Collections.Generic;
using System.Threading;

namespace Dorrilia.Plugins.Data.Repositories
{
    /// <summary>
    /// Dimension member repository interface with generated logic.
    /// </summary>
    public partial interface IDimensionMemberRepository : IPaginatedReader<Guid, Guid, long, long, DimensionMember>
    {        
        /// <summary>
        /// A call that passes only the keys and a token binds here, because a CancellationToken
        /// cannot fill the uint skip of the next overload.
        /// </summary>
        IObservable<DimensionMember> Read(
            Guid workspaceID,
            Guid modelID,
            long moduleID,
            long dimensionID,
            CancellationToken cancellationToken
        );

        /// <summary>
        /// skip defaults to 0, take to null and the token to CancellationToken.None.
        /// </summary>
        IObservable<DimensionMember> Read(
            Guid workspaceID,
            Guid modelID,
            long moduleID,
            long dimensionID,
            uint skip = default,
            uint? take = default,
            CancellationToken cancellationToken = default
        );
    }

    /// <summary>
    /// Dimension member repository interface with with custom logic.
    /// </summary>
    public partial interface IDimensionMemberRepository : IPaginatedReader<Guid, Guid, long, long, long, IEnumerable<long>, DimensionMember>
    {
        IObservable<DimensionMember> Read(
            Guid workspaceID,
            Guid modelID,
            long moduleID,
            long viewID,
            long dimensionID,
            IEnumerable<long> selectedPagesIDs,
            CancellationToken cancellationToken
        );

        /// <summary>
        /// The paging defaults match the dimension-only form, while viewID and selectedPagesIDs
        /// stay required.
        /// </summary>
        IObservable<DimensionMember> Read(
            Guid workspaceID,
            Guid modelID,
            long moduleID,
            long viewID,
            long dimensionID,
            IEnumerable<long> selectedPagesIDs,
            uint skip = default,
            uint? take = default,
            CancellationToken cancellationToken = default
        );
    }
}
