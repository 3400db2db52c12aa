/*
 * Describes one connection for display: name, color, refresh time and text, progress, selection
 * state and an attached command. It also holds a keyed cache and a display collection for child
 * connections and for messages. The caches and their collections are separate objects, and nothing
 * in this class synchronizes them. Only the Id-backed ConnectionId changes without a change
 * notification.
 */
namespace Dorrilia.Integrations.Common.UI.ViewModels
{
    using DynamicData;
    using System;
    using BaseClasses;
    using DynamicData.Binding;
    using ReactiveUI;
    using System.Drawing;

    public class ConnectionViewModel : ViewModelBase
    {
        private Color _color;

        private CommandViewModel _command;

        private bool _hasChildren;

        private bool _isIndeterminate;

        /// <summary>
        /// Nullable, so a connection that has never refreshed is represented by null.
        /// </summary>
        private DateTime? _lastRefreshed;

        private string _lastRefreshedDateTimeFormat;

        private string _lastRefreshedText;

        private string _message;

        private string _name;

        private int _percentageProgress;

        private bool _isSelected;
        private bool _hasIsSelected;

        /// <summary>
        /// Alias for the base Id, and setting it raises no change notification. Child caches key on
        /// this value, so changing it after the item is added leaves the old key in place.
        /// </summary>
        public Guid ConnectionId
        {
            get => Id;
            set => Id = value;
        }

        public string Name
        {
            get => _name;
            set => this.RaiseAndSetIfChanged(ref _name, value);
        }

        public Color Color
        {
            get => _color;
            set => this.RaiseAndSetIfChanged(ref _color, value);
        }

        public string LastRefreshedText
        {
            get => _lastRefreshedText;
            set => this.RaiseAndSetIfChanged(ref _lastRefreshedText, value);
        }

        public DateTime? LastRefreshed
        {
            get => _lastRefreshed;
            set => this.RaiseAndSetIfChanged(ref _lastRefreshed, value);
        }

        public string LastRefreshedDateTimeFormat
        {
            get => _lastRefreshedDateTimeFormat;
            set => this.RaiseAndSetIfChanged(ref _lastRefreshedDateTimeFormat, value);
        }

        public bool HasChildren
        {
            get => _hasChildren;
            set => this.RaiseAndSetIfChanged(ref _hasChildren, value);
        }

        /// <summary>
        /// IsSelected and HasIsSelected are stored independently. Nothing here ties one to the
        /// other.
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set => this.RaiseAndSetIfChanged(ref _isSelected, value);
        }

        public bool HasIsSelected
        {
            get => _hasIsSelected;
            set => this.RaiseAndSetIfChanged(ref _hasIsSelected, value);
        }

        public string Message
        {
            get => _message;
            set => this.RaiseAndSetIfChanged(ref _message, value);
        }

        public bool IsIndeterminate
        {
            get => _isIndeterminate;
            set => this.RaiseAndSetIfChanged(ref _isIndeterminate, value);
        }

        /// <summary>
        /// Plain int, with no range check in this class.
        /// </summary>
        public int PercentageProgress
        {
            get => _percentageProgress;
            set => this.RaiseAndSetIfChanged(ref _percentageProgress, value);
        }

        public CommandViewModel Command
        {
            get => _command;
            set => this.RaiseAndSetIfChanged(ref _command, value);
        }

        /// <summary>
        /// A child added with the ConnectionId of an existing child replaces that entry.
        /// </summary>
        public SourceCache<ConnectionViewModel, Guid> ChildConnectionsSourceCache { get; }
            = new SourceCache<ConnectionViewModel, Guid>(c => c.ConnectionId);

        public IObservableCollection<ConnectionViewModel> ChildConnections { get; }
            = new ObservableCollectionExtended<ConnectionViewModel>();

        /// <summary>
        /// Keyed by each message's GetHashCode. Neither UiMessageViewModel nor ViewModelBase
        /// overrides it, so two messages with the same text can sit under different keys.
        /// </summary>
        public SourceCache<UiMessageViewModel, int> MessagesSourceCache { get; }
            = new SourceCache<UiMessageViewModel, int>(m => m.GetHashCode());

        public IObservableCollection<UiMessageViewModel> Messages { get; }
            = new ObservableCollectionExtended<UiMessageViewModel>();
    }
}
