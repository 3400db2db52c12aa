/*
 * Pairs a message text with a UiMessageType. Each instance gets a new Guid from the parameterless
 * base constructor.
 */
using Dorrilia.Integrations.Common.UI.Interfaces;

namespace Dorrilia.Integrations.Common.UI.ViewModels
{
    using Enumerations;
    using BaseClasses;
    using ReactiveUI;

    public class UiMessageViewModel : ViewModelBase, IUiMessage
    {
        private string _message;

        private UiMessageType _type;

        public UiMessageType Type
        {
            get => _type;
            set => this.RaiseAndSetIfChanged(ref _type, value);
        }

        public string Message
        {
            get => _message;
            set => this.RaiseAndSetIfChanged(ref _message, value);
        }

        /// <summary>
        /// Sets only the text, so Type keeps the enum's default value until it is assigned.
        /// </summary>
        public static UiMessageViewModel Create(string message)
        {
            return new UiMessageViewModel
            {
                Message = message
            };
        }

    }
}
