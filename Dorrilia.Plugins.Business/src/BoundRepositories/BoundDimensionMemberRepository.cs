using Dorrilia.Plugins.Data;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Data.Repositories;
using System;
using System.Threading;

// This is a convenience class: methods to access dimension member data require a plethora of parameters
// that have already been recorded in DorriliaConnection
// If you find this isn't useful for your case, you can always use the raw repository
namespace Dorrilia.Plugins.Business.BoundRepositories
{
    /// <summary>
    /// Dimension IDs are passed per call, so one bound instance serves every dimension of the bound
    /// module.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public class BoundDimensionMemberRepository
    {
        private IDimensionMemberRepository dimensionMemberRepo;
        private Guid workspaceID;
        private Guid modelID;
        private long moduleID;

        public BoundDimensionMemberRepository(IDimensionMemberRepository dimensionMemberRepo, Guid workspaceID, Guid modelID,
            long moduleID)
        {
            this.dimensionMemberRepo = dimensionMemberRepo;

            this.workspaceID = workspaceID;
            this.modelID = modelID;
            this.moduleID = moduleID;
        }

        public IObservable<DimensionMember> Read(long dimensionID, CancellationToken cancellationToken)
        {
            // The dimensionID must belong to the bound module, because the call is scoped to those
            // three identifiers.
            return dimensionMemberRepo.Read(workspaceID, modelID, moduleID, dimensionID, cancellationToken);
        }

        /// <summary>
        /// A skip of 0 and a null take are forwarded unchanged, so the underlying repository
        /// decides what an unlimited read means.
        /// </summary>
        public IObservable<DimensionMember> Read(long dimensionID, uint skip = 0, uint? take = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            return dimensionMemberRepo.Read(workspaceID, modelID, moduleID, dimensionID, skip, take, cancellationToken);
        }

        /// <summary>
        /// With take 60000 and the default pageSize of 25000, the work splits into requests of
        /// 25000, 25000 and 10000 items, provided the underlying repository pages that way.
        /// </summary>
        public IObservable<DimensionMember> ReadParallel(long dimensionID, uint take, uint pageSize = 25000, CancellationToken cancellationToken = default(CancellationToken))
        {
            return dimensionMemberRepo.ReadParallel(workspaceID, modelID, moduleID, dimensionID, take, pageSize, cancellationToken);
        }
    }
}
