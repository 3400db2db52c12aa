/*
 * Gathers a message box's reactive state in one object: streams for the title, subtitle and
 * message type, plus DynamicData caches for messages and commands. Several members alias others,
 * so Id returns Guid, TitleStream returns CurrentTitle and MessagesSourceCache returns Messages.
 * Replacing CurrentTitle or Messages through their setters therefore changes what the interface
 * members hand out.
 */
using System;
using System.Reactive;
using System.Reactive.Subjects;
using Dorrilia.Integrations.Common.UI.Interfaces;
using Dorrilia.Integrations.Common.UI.Interfaces.Messages.DialogMessages;
using Dorrilia.Integrations.Common.UI.Interfaces.Messages;
using Dorrilia.Integrations.Common.UI.ViewModels;
using Dorrilia.Integrations.Common.UI.Enumerations;
using DynamicData;

namespace Dorrilia.Integrations.Common.UI.Messages
{
    public class ShowMessageBoxMessage : IShowMessageDialogMessage, ICreateViewMessage, IHasGuid
    {
        public ShowMessageBoxMessage(Guid guid)
        {
            Guid = guid;
        }

        public Guid Guid { get; }
        /// <summary>
        /// A plain Subject does not replay past values, so a subscriber that arrives after a title
        /// is pushed misses it.
        /// </summary>
        public ISubject<string> CurrentTitle { get; set; } = new Subject<string>();
        /// <summary>
        /// Keyed by message text, so adding a second message with identical text replaces the first
        /// rather than adding another entry.
        /// </summary>
        public SourceCache<IUiMessage, string> Messages { get; set; } = new SourceCache<IUiMessage, string>(pm => pm.Message);

        public Guid Id => Guid;
        public SourceCache<IUiMessage, string> MessagesSourceCache => Messages;
        /// <summary>
        /// Keyed by SortOrder, so two commands with the same sort order overwrite each other.
        /// </summary>
        public SourceCache<ICommandOptions, int> CommandsSourceCache { get; } = new SourceCache<ICommandOptions, int>(c => c.SortOrder);
        /// <summary>
        /// BehaviorSubject replays its latest value, so a late subscriber still receives
        /// Information (or whatever was pushed last).
        /// </summary>
        public ISubject<UiMessageType> MessageTypeStream { get; } = new BehaviorSubject<UiMessageType>(UiMessageType.Information);
        public ISubject<string> TitleStream => CurrentTitle;
        public ISubject<string> SubtitleStream { get; } = new BehaviorSubject<string>(string.Empty);
    }
}
