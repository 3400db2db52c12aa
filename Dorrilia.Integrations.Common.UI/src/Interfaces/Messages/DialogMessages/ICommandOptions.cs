using System;

namespace Dorrilia.Integrations.Common.UI.Interfaces.Messages.DialogMessages
{
    /// <summary>
    /// Form of options for a command associated with a dialog
    /// </summary>
    public interface ICommandOptions
    {
        /// <summary>
        /// sort / display order of the UI associated with this item
        /// </summary>
        int SortOrder { get; }

        /// <summary>
        /// Is this particular command visible
        /// </summary>
        System.Reactive.Subjects.ISubject<bool> IsVisible { get; }

        /// <summary>
        /// Should the UI that display correlating with this command be enabled.
        /// </summary>
        System.Reactive.Subjects.ISubject<bool> CanExecuteCommand { get; }

        /// <summary>
        /// What is the action that should be run when the user interacts with the correlating UI
        /// </summary>
        Action CommandAction { get; set; }

        /// <summary>
        /// What is the text that should be displayed on the correlating UI
        /// </summary>
        System.Reactive.Subjects.ISubject<string> CommandText { get; }

        /// <summary>
        /// Standard response resulting from a dialog response UI
        /// </summary>
        Func<bool> DialogResponse { get; }
    }
}
