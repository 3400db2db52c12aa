using System;
using System.Reactive;
using Dorrilia.Integrations.Common.UI.ViewModels.BaseClasses;
using DynamicData.Binding;
using ReactiveUI;

namespace Dorrilia.Plugins.Excel.GUI.ViewModels
{
    /// <summary>
    /// The pending changes of one connection (its Id is the connection's Guid) in a changes panel.
    /// </summary>
    public class ConnectionChangesViewModel : ViewModelBase
    {
        private bool _isSubmittingChanges;

        public ConnectionChangesViewModel(Guid connectionId, Guid? groupId, ChangesViewModel parent) : base(connectionId)
        {
            GroupId = groupId;
            Parent = parent;
        }

        public Guid? GroupId { get; }

        public ChangesViewModel Parent { get; }

        public IObservableCollection<CellValueChangeViewModel> Changes { get; } =
            new ObservableCollectionExtended<CellValueChangeViewModel>();

        /// <summary>The connection's sheet name, shown in the panel's connection picker.</summary>
        public string Name { get; set; }

        public bool IsSubmittingChanges { get => _isSubmittingChanges; set => this.RaiseAndSetIfChanged(ref _isSubmittingChanges, value); }

        public ReactiveCommand<Unit, Unit> SubmitChangesCommand { get; set; }
    }
}
