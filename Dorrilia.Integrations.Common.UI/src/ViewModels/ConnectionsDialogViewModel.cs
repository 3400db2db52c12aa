/*
 * Dialog view model listing connections, with subtitle, description and an available-count string.
 * It starts with an empty Guid and exposes SetGuid publicly, so the owner can assign the identity
 * after construction.
 */
namespace Dorrilia.Integrations.Common.UI.ViewModels
{
    using DynamicData;
    using System;
    using BaseClasses;
    using DynamicData.Binding;
    using Interfaces;
    using ReactiveUI;

    public class ConnectionsDialogViewModel : DialogViewModelBase, IHasConnectionViewModels
    {
        private string _availableConnectionCount;

        private string _description;

        private string _subtitle;

        /// <summary>
        /// Keyed by Id, the same value ConnectionViewModel exposes as ConnectionId.
        /// </summary>
        public SourceCache<ConnectionViewModel, Guid> ConnectionsSourceCache { get; }
            = new SourceCache<ConnectionViewModel, Guid>(c => c.Id);

        public IObservableCollection<ConnectionViewModel> Connections { get; }
            = new ObservableCollectionExtended<ConnectionViewModel>();

        /// <summary>
        /// Id is Guid.Empty until SetGuid is called.
        /// </summary>
        public ConnectionsDialogViewModel() : base(Guid.Empty)
        {
        }

        public string Subtitle
        {
            get => _subtitle;
            set => this.RaiseAndSetIfChanged(ref _subtitle, value);
        }

        public string Description
        {
            get => _description;
            set => this.RaiseAndSetIfChanged(ref _description, value);
        }

        /// <summary>
        /// Held as a string, so any formatting of the count happens before it is assigned.
        /// </summary>
        public string AvailableConnectionCount
        {
            get => _availableConnectionCount;
            set => this.RaiseAndSetIfChanged(ref _availableConnectionCount, value);
        }

        /// <summary>
        /// Hides the protected base method with a public one. Setting Id this way raises no change
        /// notification.
        /// </summary>
        public new void SetGuid(Guid guid) => base.SetGuid(guid);
    }
}
