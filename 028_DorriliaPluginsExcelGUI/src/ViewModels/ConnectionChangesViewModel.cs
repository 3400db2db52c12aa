using System;
using Dorrilia.Integrations.Common.UI.ViewModels.BaseClasses;
using DynamicData.Binding;

namespace Dorrilia.Plugins.Excel.GUI.ViewModels
{
    /// <summary>
    /// The pending changes of one connection (its Id is the connection's Guid) in a changes panel.
    /// </summary>
    public class ConnectionChangesViewModel : ViewModelBase
    {
        public ConnectionChangesViewModel(Guid connectionId, Guid? groupId, ChangesViewModel parent) : base(connectionId)
        {
            GroupId = groupId;
            Parent = parent;
        }

        public Guid? GroupId { get; }

        public ChangesViewModel Parent { get; }

        public IObservableCollection<CellValueChangeViewModel> Changes { get; } =
            new ObservableCollectionExtended<CellValueChangeViewModel>();
    }
}
