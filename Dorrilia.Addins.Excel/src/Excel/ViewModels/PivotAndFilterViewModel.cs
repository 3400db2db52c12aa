using System;
using System.Collections.Generic;
using System.Threading;
using Ninject;
using Quatavio.Service.Client;
using Quatavio.Service.Client.BModel;

namespace Dorrilia.Addins.Excel.ViewModels
{
    /// <summary>
    /// The pivot and filter panel's view model: only the dimension lookup the rest of the add-in calls.
    /// </summary>
    public class PivotAndFilterViewModel
    {
        /// <summary>
        /// The module's dimensions from the server; empty when the call fails.
        /// </summary>
        public static List<Dimension> GetDimensions(Guid workspaceId, Guid modelId, long moduleId)
        {
            var response = Store.NinjectKernel.Get<IQuatavioServiceClient>().GetDimensions(workspaceId, modelId, moduleId, CancellationToken.None);
            return response.Status == ClientStatus.Success ? response.Item : new List<Dimension>();
        }
    }
}
