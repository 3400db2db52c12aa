/*
 * Holds the bindable state of a progress dialog: title, subtitle, status text, step and progress
 * numbers, cancel and continue button state, and a message collection. Most properties notify the
 * view through ReactiveUI when they change. The two commands, Cache and
 * CloseDialogCallBackObservable are plain auto-properties that send no notification. The Guid
 * given at construction goes to ViewModelBase.
 */
using System;
using System.Windows.Input;
using Dorrilia.Integrations.Common.UI.Interfaces;
using Dorrilia.Integrations.Common.UI.ViewModels.BaseClasses;
using ReactiveUI;

namespace Dorrilia.Integrations.Common.UI.ViewModels
{
    public class ProgressDialogViewModel : ViewModelBase
    {
        private bool _isIndeterminate;
        private bool _showContinue;
        private string _continueText;

        /// <summary>
        /// Only the Guid is passed on. The commands, Cache and the callback disposable stay null
        /// until a caller assigns them.
        /// </summary>
        public ProgressDialogViewModel(Guid guid) : base(guid)
        {
        }


        private bool _showCancel;

        /// <summary>
        /// Has no change notification, so a view that read it before it was replaced keeps using
        /// the old cache.
        /// </summary>
        public DynamicData.SourceCache<Interfaces.IUiMessage, string> Cache { get; set; }

        public bool ShowCancel
        {
            get => this._showCancel;
            // RaiseAndSetIfChanged stores the value and raises PropertyChanged only when the new
            // value differs from the stored one. Setting the same value again does nothing.
            set => this.RaiseAndSetIfChanged(ref this._showCancel, value);
        }

        /// <summary>
        /// Like ContinueCommand, this is set without notification, so it should be assigned before
        /// a view binds to it.
        /// </summary>
        public ICommand CancelCommand { get; set; }

        string _cancelText;

        public string CancelText
        {
            get => this._cancelText;
            set => this.RaiseAndSetIfChanged(ref this._cancelText, value);
        }

        public bool ShowContinue
        {
            get => this._showContinue;
            set => this.RaiseAndSetIfChanged(ref this._showContinue, value);
        }

        /// <summary>
        /// A SingleAssignmentDisposable accepts only one inner disposable. Assigning its Disposable
        /// a second time throws InvalidOperationException.
        /// </summary>
        public System.Reactive.Disposables.SingleAssignmentDisposable CloseDialogCallBackObservable { get; set; }

        public ICommand ContinueCommand { get; set; }

        public string ContinueText
        {
            get => this._continueText;
            set => this.RaiseAndSetIfChanged(ref this._continueText, value);
        }

        string _currentStatus;

        public string CurrentStatus
        {
            get => this._currentStatus;
            set => this.RaiseAndSetIfChanged(ref this._currentStatus, value);
        }

        int? _currentStep;

        /// <summary>
        /// Nullable, as are MaxStep and Progress. Null and 0 compare as different values, so
        /// changing from null to 0 still raises a notification.
        /// </summary>
        public int? CurrentStep
        {
            get => this._currentStep;
            set => this.RaiseAndSetIfChanged(ref this._currentStep, value);
        }

        private string _currentSubtitle;

        public string CurrentSubtitle
        {
            get => this._currentSubtitle;
            set => this.RaiseAndSetIfChanged(ref this._currentSubtitle, value);
        }

        private string _currentTitle;

        public string CurrentTitle
        {
            get => this._currentTitle;
            set => this.RaiseAndSetIfChanged(ref this._currentTitle, value);
        }

        private bool _hasMultipleMessages;

        public bool HasMultipleMessages
        {
            get => this._hasMultipleMessages;
            set => this.RaiseAndSetIfChanged(ref this._hasMultipleMessages, value);
        }

        private bool _hasSteps;

        public bool HasSteps
        {
            get => this._hasSteps;
            set => this.RaiseAndSetIfChanged(ref this._hasSteps, value);
        }

        bool _isCancelling;

        public bool IsCancelling
        {
            get => this._isCancelling;
            set => this.RaiseAndSetIfChanged(ref this._isCancelling, value);
        }

        private bool _isContinuing;

        public bool IsContinuing
        {
            get => this._isContinuing;
            set => this.RaiseAndSetIfChanged(ref this._isContinuing, value);
        }

        public bool IsIndeterminate
        {
            get => this._isIndeterminate;
            set => this.RaiseAndSetIfChanged(ref this._isIndeterminate, value);
        }

        string _lastMessage;

        public string LastMessage
        {
            get => this._lastMessage;
            set => this.RaiseAndSetIfChanged(ref this._lastMessage, value);
        }

        int? _maxStep;

        public int? MaxStep
        {
            get => this._maxStep;
            set => this.RaiseAndSetIfChanged(ref this._maxStep, value);
        }

        /// <summary>
        /// Starts as an empty ObservableCollectionExtended, so bindings see an empty list instead
        /// of null. Nothing in this class fills it from Cache.
        /// </summary>
        DynamicData.Binding.IObservableCollection<Interfaces.IUiMessage> _messages = new DynamicData.Binding.ObservableCollectionExtended<Interfaces.IUiMessage>();

        public DynamicData.Binding.IObservableCollection<IUiMessage> Messages
        {
            get => this._messages;
            set => this.RaiseAndSetIfChanged(ref this._messages, value);
        }

        int? _progress;

        public int? Progress
        {
            get => this._progress;
            set => this.RaiseAndSetIfChanged(ref this._progress, value);
        }
    }
}
