/*
 * Factory and controller for the remap-connections dialog view model. Its extra PopulateDataAsync
 * overload fills the dialog from a given set of connections and returns a Boolean task.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Dorrilia.Integrations.Common.UI.ViewModels;
using Dorrilia.Integrations.Connection.Interfaces;

namespace Dorrilia.Integrations.Common.UI.Interfaces
{
    public interface IRemapConnectionsViewModelFactory : IViewModelFactory<ConnectionsDialogViewModel>,
        IViewModelController<ConnectionsDialogViewModel>
    {
        Task<bool> PopulateDataAsync(ConnectionsDialogViewModel viewModel, IEnumerable<IConnection> connections);
    }
}
