/*
 * Abstract base for dialog view models. It adds change-notifying title, message type, close-button
 * visibility and close command to the disposal and validation support of ViewModelBase. It also
 * holds a keyed cache of command options and a separate command collection. Nothing in this class
 * moves items from the cache into that collection.
 */
namespace Dorrilia.Integrations.Common.UI.ViewModels.BaseClasses
{
    using System;
    using System.Windows.Input;
    using DynamicData;
    using DynamicData.Binding;
    using Enumerations;
    using Interfaces;
    using Interfaces.Messages.DialogMessages;
    using ReactiveUI;

    public abstract class DialogViewModelBase : ViewModelBase, IDialogViewModel, IHasUiMessageType
    {
        /// <summary>
        /// Each of these two holders accepts a single assignment, and assigning again throws. This
        /// class does not add either one to the base Disposables list, so the base Dispose does not
        /// reach them.
        /// </summary>
        public System.Reactive.Disposables.SingleAssignmentDisposable WithoutUpdatesDisposable { get; }
            = new System.Reactive.Disposables.SingleAssignmentDisposable();

        public System.Reactive.Disposables.SingleAssignmentDisposable CloseDialogCallBackDisposable { get; }
            = new System.Reactive.Disposables.SingleAssignmentDisposable();

        private bool _closeButtonIsVisible;

        private ICommand _closeCommand;

        private string _title;

        private UiMessageType _messageType;

        /// <summary>
        /// Keyed by SortOrder, so a second option with the same SortOrder replaces the first one in
        /// the cache instead of sitting beside it.
        /// </summary>
        public SourceCache<ICommandOptions, int> CommandCache { get; set; }
            = new SourceCache<ICommandOptions, int>(c => c.SortOrder);

        public IObservableCollection<CommandViewModel> Commands { get; }
            = new ObservableCollectionExtended<CommandViewModel>();

        protected DialogViewModelBase(Guid guid) : base(guid)
        {
        }

        public UiMessageType MessageType
        {
            get => _messageType;
            set => this.RaiseAndSetIfChanged(ref _messageType, value);
        }

        public string Title
        {
            get => _title;
            set => this.RaiseAndSetIfChanged(ref _title, value);
        }

        public bool CloseButtonIsVisible
        {
            get => _closeButtonIsVisible;
            set => this.RaiseAndSetIfChanged(ref _closeButtonIsVisible, value);
        }

        /// <summary>
        /// The close command is only stored and announced here. Whoever sets it decides what
        /// closing does.
        /// </summary>
        public ICommand CloseCommand
        {
            get => _closeCommand;
            set => this.RaiseAndSetIfChanged(ref _closeCommand, value);
        }
    }
}
