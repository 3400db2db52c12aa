using System;
using System.Collections.Generic;
using Dorrilia.Integrations.Common.UI.Interfaces;
using Dorrilia.Plugins.Excel.GUI.ViewModels;

namespace Dorrilia.Plugins.Excel.GUI.Interfaces.Controllers
{
    public interface IConnectionChangesViewModelController : IViewModelController<ConnectionChangesViewModel>
    {
        /// <summary>
        /// The connection itself, or every connection of its group.
        /// </summary>
        IEnumerable<Guid> GetAllConnectionIds(Guid connectionId, Guid? connectionGroupId);
    }
}
