/*
 * Mutable description of one dialog button. SortOrder doubles as its cache key, and the subjects
 * start visible, enabled and with empty text. The default action does nothing, and DialogResponse
 * returns true.
 */
using System;
using System.Reactive.Subjects;
using Dorrilia.Integrations.Common.UI.Interfaces.Messages.DialogMessages;

namespace Dorrilia.Integrations.Common.UI.Messages.DialogMessages
{
    public class CommandOptions : ICommandOptions
    {
        public int SortOrder { get; set; }

        public ISubject<bool> IsVisible { get; set; } = new BehaviorSubject<bool>(true);

        public ISubject<bool> CanExecuteCommand { get; set; } = new BehaviorSubject<bool>(true);

        public Action CommandAction { get; set; } = () => { };

        public ISubject<string> CommandText { get; set; } = new BehaviorSubject<string>("");

        public Func<bool> DialogResponse { get; set; } = () => true;
    }
}
