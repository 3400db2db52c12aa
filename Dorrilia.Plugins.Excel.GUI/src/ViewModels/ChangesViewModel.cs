/*
 * Holds the state of one changes panel: a keyed cache of per-connection change lists, a stream of
 * group filters, the collection the panel binds to, and the current group, connection, sibling and
 * visibility flags. The filter stream starts with an accept-all predicate, so a subscriber sees
 * every connection until a narrower predicate is pushed.
 */
using System;
using System.Reactive.Subjects;
using Dorrilia.Integrations.Common.UI.Interfaces;
using Dorrilia.Integrations.Common.UI.ViewModels.BaseClasses;
using DynamicData;
using DynamicData.Binding;
using ReactiveUI;

namespace Dorrilia.Plugins.Excel.GUI.ViewModels
{
    /// <summary>
    /// The changes panel of one Excel window: one ConnectionChangesViewModel per connection of the
    /// selected group (Connections is the cache filtered to that group).
    /// </summary>
    public class ChangesViewModel : ViewModelBase, IHasIsVisible
    {
        private Guid? _selectedGroupId;
        private ConnectionChangesViewModel _selectedConnectionChangesViewModel;
        private bool _hasSiblings;
        private bool _isVisible;

        public ChangesViewModel(Guid id, Guid parentWindowGuid) : base(id)
        {
            ParentWindowGuid = parentWindowGuid;
        }

        public Guid ParentWindowGuid { get; }

        /// <summary>
        /// A plain lock object paired with IsGeneratingChanges, which raises no change
        /// notification; this class itself never locks on it.
        /// </summary>
        public object GeneratingChangesLock { get; } = new object();

        public bool IsGeneratingChanges { get; set; }

        /// <summary>
        /// Keyed by each item's Id, which is the connection Guid, so adding an item whose Id is
        /// already present replaces the earlier entry.
        /// </summary>
        public SourceCache<ConnectionChangesViewModel, Guid> ConnectionsCache { get; } =
            new SourceCache<ConnectionChangesViewModel, Guid>(c => c.Id);

        public BehaviorSubject<Func<ConnectionChangesViewModel, bool>> GroupFilterPredicateStream { get; } =
            new BehaviorSubject<Func<ConnectionChangesViewModel, bool>>(c => true);

        /// <summary>
        /// Starts empty, and nothing in this class fills it.
        /// </summary>
        public IObservableCollection<ConnectionChangesViewModel> Connections { get; } =
            new ObservableCollectionExtended<ConnectionChangesViewModel>();

        public Guid? SelectedGroupId { get => _selectedGroupId; set => this.RaiseAndSetIfChanged(ref _selectedGroupId, value); }

        public ConnectionChangesViewModel SelectedConnectionChangesViewModel
        {
            get => _selectedConnectionChangesViewModel;
            set => this.RaiseAndSetIfChanged(ref _selectedConnectionChangesViewModel, value);
        }

        public bool HasSiblings { get => _hasSiblings; set => this.RaiseAndSetIfChanged(ref _hasSiblings, value); }

        public bool IsVisible { get => _isVisible; set => this.RaiseAndSetIfChanged(ref _isVisible, value); }
    }
}
