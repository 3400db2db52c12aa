using Dorrilia.Plugins.Data;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Data.Repositories;
using System;
using System.Threading;

// This is a convenience class: methods to access line item data require a plethora of parameters
// that have already been recorded in DorriliaConnection
// If you find this isn't useful for your case, you can always use the raw repository
namespace Dorrilia.Plugins.Business.BoundRepositories
{
    /// <summary>
    /// Each instance keeps its workspace, model and module fixed for its lifetime; line items of
    /// another module need another binding.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public class BoundLineItemRepository
    {
        private ILineItemRepository lineItemRepository;
        private Guid workspaceID;
        private Guid modelID;
        private long moduleID;

        public BoundLineItemRepository(ILineItemRepository lineItemRepository, Guid workspaceID, Guid modelID, long moduleID)
        {
            this.lineItemRepository = lineItemRepository;

            this.workspaceID = workspaceID;
            this.modelID = modelID;
            this.moduleID = moduleID;
        }

        public IObservable<LineItem> Read(CancellationToken cancellationToken)
        {
            // No skip or take values are sent here, so the underlying repository controls paging.
            return lineItemRepository.Read(workspaceID, modelID, moduleID, cancellationToken);
        }

        public IObservable<LineItem> Read(uint skip = 0, uint? take = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            return lineItemRepository.Read(workspaceID, modelID, moduleID, skip, take, cancellationToken);
        }

        /// <summary>
        /// Here take is required and pageSize defaults to 25000, matching the other bound
        /// repositories.
        /// </summary>
        public IObservable<LineItem> ReadParallel(uint take, uint pageSize = 25000, CancellationToken cancellationToken = default(CancellationToken))
        {
            return lineItemRepository.ReadParallel(workspaceID, modelID, moduleID, take, pageSize, cancellationToken);
        }
    }
}
