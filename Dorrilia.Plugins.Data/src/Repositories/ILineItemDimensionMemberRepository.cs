using System;
using System.Threading;
using System.Threading.Tasks;
using Dorrilia.Plugins.Data.Models;

namespace Dorrilia.Plugins.Data.Repositories
{
    /// <summary>
    /// Repository to retrieve the dimension members based on line item.
    /// </summary>
    public interface ILineItemDimensionMemberRepository
    {
        /// <summary>
        /// Get a list of dimension members for the given module and line item in the model.
        /// </summary>
        /// <param name="workspaceId">GUID of a workspace.</param>
        /// <param name="modelId">GUID of a model.</param>
        /// <param name="moduleId">ID of a model module.</param>
        /// <param name="lineItemId">ID of a model line item.</param>
        /// <param name="showAll">(optional) Boolean value to include all items (regardlessly selective list access is enabled) in the response. True for include all. False or don't provide this param to indicate no all are inclued</param>
        /// <param name="pageSize">(optional) Number of values to return per request.</param>
        /// <param name="cancellationToken">cancellationToken</param>
        /// <returns>Observable of DimensionMembers</returns>
        Task<IObservable<DimensionMember>> GetDimensionMembersByLineItemIdAsync(Guid workspaceId, Guid modelId, long moduleId, long lineItemId, bool? showAll = null, uint pageSize = 25000, CancellationToken cancellationToken = default(CancellationToken));
    }
}
