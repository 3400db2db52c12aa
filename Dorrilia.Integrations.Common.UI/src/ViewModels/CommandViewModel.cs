/*
 * Describes one command for display: the command, its label, and visible, executing, default and
 * cancel flags. Each value only raises a change notification. Nothing here links IsExecuting to
 * the command's run. The parameterless base constructor gives each instance a new Guid.
 */
namespace Dorrilia.Integrations.Common.UI.ViewModels
{
    using System.Windows.Input;
    using BaseClasses;
    using ReactiveUI;

    public class CommandViewModel : ViewModelBase
    {
        private ICommand _command;

        private bool _isCancel;

        private bool _isDefault;

        private bool _isExecuting;

        private bool _isVisible;

        private string _text;

        public bool IsVisible
        {
            get => _isVisible;
            set => this.RaiseAndSetIfChanged(ref _isVisible, value);
        }

        public ICommand Command
        {
            get => _command;
            set => this.RaiseAndSetIfChanged(ref _command, value);
        }

        public string Text
        {
            get => _text;
            set => this.RaiseAndSetIfChanged(ref _text, value);
        }

        public bool IsExecuting
        {
            get => _isExecuting;
            set => this.RaiseAndSetIfChanged(ref _isExecuting, value);
        }

        public bool IsDefault
        {
            get => _isDefault;
            set => this.RaiseAndSetIfChanged(ref _isDefault, value);
        }

        public bool IsCancel
        {
            get => _isCancel;
            set => this.RaiseAndSetIfChanged(ref _isCancel, value);
        }
    }
}
