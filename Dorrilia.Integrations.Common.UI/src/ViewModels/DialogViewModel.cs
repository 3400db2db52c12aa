/*
 * General dialog view model for status, description, progress and messages. Messages can enter
 * through a cache keyed by text or through a replaceable display collection. The two are separate
 * objects and are not connected in this class. Progress is nullable, so "no value" is distinct
 * from zero.
 */
namespace Dorrilia.Integrations.Common.UI.ViewModels
{
    using DynamicData;
    using System;
    using System.Collections.Concurrent;
    using BaseClasses;
    using DynamicData.Binding;
    using Interfaces;
    using ReactiveUI;

    public class DialogViewModel : DialogViewModelBase
    {
        private bool _hasProgress;

        private bool _isIndeterminate;

        private string _lastMessage;

        private string _status;
        private string _description;
        private bool _showAllMessages;

        /// <summary>
        /// Unlike the base collections this one can be swapped, and the setter notifies bindings of
        /// the new instance.
        /// </summary>
        private IObservableCollection<IUiMessage> _messages = new ObservableCollectionExtended<IUiMessage>();

        private int? _progress;

        /// <summary>
        /// Keyed by message text, so adding a message with the same text as an existing one
        /// replaces it. Example: two "Saved" messages leave one entry.
        /// </summary>
        public SourceCache<IUiMessage, string> MessageCache { get; set; } = new SourceCache<IUiMessage, string>(m => m.Message);

        public DialogViewModel(Guid guid) : base(guid)
        {
        }

        public string Status
        {
            get => _status;
            set => this.RaiseAndSetIfChanged(ref _status, value);
        }

        public string Description
        {
            get => _description;
            set => this.RaiseAndSetIfChanged(ref _description, value);
        }

        public bool ShowAllMessages
        {
            get => _showAllMessages;
            set => this.RaiseAndSetIfChanged(ref _showAllMessages, value);
        }

        public bool HasProgress
        {
            get => _hasProgress;
            set => this.RaiseAndSetIfChanged(ref _hasProgress, value);
        }

        public bool IsIndeterminate
        {
            get => _isIndeterminate;
            set => this.RaiseAndSetIfChanged(ref _isIndeterminate, value);
        }

        public string LastMessage
        {
            get => _lastMessage;
            set => this.RaiseAndSetIfChanged(ref _lastMessage, value);
        }

        public IObservableCollection<IUiMessage> Messages
        {
            get => _messages;
            set => this.RaiseAndSetIfChanged(ref _messages, value);
        }

        /// <summary>
        /// Null means no progress value. It is independent of HasProgress and IsIndeterminate,
        /// which are set separately.
        /// </summary>
        public int? Progress
        {
            get => _progress;
            set => this.RaiseAndSetIfChanged(ref _progress, value);
        }
    }
}
