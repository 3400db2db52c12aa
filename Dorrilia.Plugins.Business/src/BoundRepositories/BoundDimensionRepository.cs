using Dorrilia.Plugins.Data;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Data.Repositories;
using System;
using System.Threading;

// This is a convenience class: methods to access dimension data require a plethora of parameters
// that have already been recorded in DorriliaConnection
// If you find this isn't useful for your case, you can always use the raw repository
namespace Dorrilia.Plugins.Business.BoundRepositories
{
    /// <summary>
    /// Each instance is bound to one workspace, model and module for its whole lifetime; bind again
    /// to read another module.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public class BoundDimensionRepository
    {
        private IDimensionRepository dimensionRepo;
        private Guid workspaceID;
        private Guid modelID;
        private long moduleID;

        public BoundDimensionRepository(IDimensionRepository dimensionRepo, Guid workspaceID, Guid modelID, long moduleID)
        {
            this.dimensionRepo = dimensionRepo;

            this.workspaceID = workspaceID;
            this.modelID = modelID;
            this.moduleID = moduleID;
        }

        public IObservable<Dimension> Read(CancellationToken cancellationToken)
        {
            // This overload sends no skip or take values, so paging is decided by the underlying
            // repository.
            return dimensionRepo.Read(workspaceID, modelID, moduleID, cancellationToken);
        }

        public IObservable<Dimension> Read(uint skip = 0, uint? take = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            return dimensionRepo.Read(workspaceID, modelID, moduleID, skip, take, cancellationToken);
        }

        /// <summary>
        /// Here take is required, unlike Read, and pageSize defaults to 25000 rows per request.
        /// </summary>
        public IObservable<Dimension> ReadParallel(uint take, uint pageSize = 25000, CancellationToken cancellationToken = default(CancellationToken))
        {
            return dimensionRepo.ReadParallel(workspaceID, modelID, moduleID, take, pageSize, cancellationToken);
        }
    }
}
