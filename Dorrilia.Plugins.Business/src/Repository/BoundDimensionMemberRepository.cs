/*
 * Binds an IDimensionMemberRepository to one DorriliaConnection. Callers can then read a
 * dimension's members by dimension ID alone, while the workspace, model and module IDs come from
 * the connection.
 */
using Dorrilia.Integrations.Connection;
using Dorrilia.Plugins.Data;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Data.Repositories;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;

namespace Dorrilia.Plugins.Business.Repository
{
    [ExcludeFromCodeCoverage]
    public class BoundDimensionMemberRepository
    {
        private IDimensionMemberRepository dimensionMemberRepo;
        private DorriliaConnection connection;

        public BoundDimensionMemberRepository(IDimensionMemberRepository dimensionMemberRepo, DorriliaConnection connection)
        {
            this.dimensionMemberRepo = dimensionMemberRepo;
            this.connection = connection;
        }

        /// <summary>
        /// A QueryConnection reads with module context only. Any other connection also passes its
        /// ViewID and the IDs from GetSelectedPageMembersIds, which are fetched fresh on each call.
        /// pageSize defaults to 25,000, and take has no default.
        /// </summary>
        public IObservable<DimensionMember> ReadParallel(long dimensionID, uint take, uint pageSize = 25_000, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (connection is QueryConnection)
            {
                return dimensionMemberRepo.ReadParallel(connection.WorkspaceID, connection.ModelID, connection.ModuleID, dimensionID, take, pageSize, cancellationToken);
            }

            return dimensionMemberRepo.ReadParallel(connection.WorkspaceID, connection.ModelID, connection.ModuleID, connection.ViewID, dimensionID, connection.GetSelectedPageMembersIds(), take, pageSize, cancellationToken);
        }
    }
}
