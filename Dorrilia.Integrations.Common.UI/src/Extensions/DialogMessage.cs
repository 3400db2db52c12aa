/*
 * Describes a dialog as reactive state: title, subtitle, type and status are BehaviorSubjects, so
 * late subscribers still see the current value. Buttons live in a DynamicData SourceCache keyed by
 * SortOrder. Callers build a ShowMessageDialogMessage or ShowProgressDialogMessage, then add
 * command options through the extension methods. These go through the cache's Edit, so observers
 * receive one change set per call. Because SortOrder is the cache key, adding an option whose
 * SortOrder already exists replaces the earlier option instead of adding a second button.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using DynamicData;
using Dorrilia.Integrations.Common.UI.Enumerations;
using Dorrilia.Integrations.Common.UI.Interfaces;
using Dorrilia.Integrations.Common.UI.Interfaces.Messages.DialogMessages;
using Dorrilia.Integrations.Common.UI.Messages.DialogMessages;

namespace Dorrilia.Integrations.Common.UI.Extensions
{
    public static class MessageDialogExtensions
    {
        /// <summary>
        /// Looks up the option whose SortOrder equals index; a missing key throws
        /// ArgumentOutOfRangeException instead of returning null.
        /// </summary>
        public static ICommandOptions GetCommandOptions(this IShowMessageDialogMessage message, int index)
        {
            var option = message.CommandsSourceCache.Lookup(index);

            if (!option.HasValue)
                throw new ArgumentOutOfRangeException(nameof(index));

            return option.Value;
        }

        /// <summary>
        /// Adds a default CommandOptions with only SortOrder set, so it is visible and enabled but
        /// its text stays empty until something emits a label.
        /// </summary>
        public static void AddCommand(this IShowMessageDialogMessage message, int index)
        {
            message.AddCommand(new CommandOptions{SortOrder = index});
        }

        public static void AddCommand(this IShowMessageDialogMessage message, ICommandOptions commandOptions)
        {
            message.CommandsSourceCache.Edit(o => 
            {   
                o.AddOrUpdate(commandOptions);
            });
        }

        public static ICommandOptions CreateCloseButtonCommandOptions()
        {
            // SortOrder -2 is this button's cache key, so any other option added with -2 would
            // replace it. The three emissions below make it visible, enabled and labelled Close.
            // This helper only builds the option; the caller must still add it with AddCommand.
            var closeCommandOptions = new CommandOptions
            {
                SortOrder = -2
            };
            closeCommandOptions.IsVisible.OnNext(true);
            closeCommandOptions.CanExecuteCommand.OnNext(true);
            closeCommandOptions.CommandText.OnNext("Close");

            return closeCommandOptions;
        }
    }
}

namespace Dorrilia.Integrations.Common.UI.Messages.DialogMessages
{
    public class ShowMessageDialogMessage : IShowMessageDialogMessage
    {
        public ShowMessageDialogMessage(Guid guid)
        {
            Id = guid;
        }

        public Guid Id { get; }

        public ISubject<UiMessageType> MessageTypeStream { get; set; } = new BehaviorSubject<UiMessageType>(UiMessageType.Information);

        public ISubject<string> TitleStream { get; set; } = new BehaviorSubject<string>(string.Empty);

        public ISubject<string> SubtitleStream { get; } = new BehaviorSubject<string>(string.Empty);

        /// <summary>
        /// Messages are keyed by their own text, so two messages with identical Message text
        /// collapse into one cache entry.
        /// </summary>
        public SourceCache<IUiMessage, string> MessagesSourceCache { get; set; } = new SourceCache<IUiMessage, string>(pm => pm.Message);

        public SourceCache<ICommandOptions, int> CommandsSourceCache { get; } = new SourceCache<ICommandOptions, int>(c => c.SortOrder);
    }

    /// <summary>
    /// Adds status text and both progress option sets on top of the message dialog. IsIndeterminate
    /// is fixed at construction and defaults to true.
    /// </summary>
    public class ShowProgressDialogMessage : ShowMessageDialogMessage, IShowProgressDialogMessage
    {
        public ShowProgressDialogMessage(Guid guid, bool isIndeterminate = true) : base(guid)
        {
            IsIndeterminate = isIndeterminate;
        }

        public ISubject<string> StatusStream { get; set; } = new BehaviorSubject<string>(string.Empty);

        public bool IsIndeterminate { get; }

        public IIndeterminateOptions IndeterminateOptions { get; } = new IndeterminateOptions();

        public IDeterminateOptions DeterminateOptions { get; } = new DeterminateOptions();
    }
}
