/*
 * Asks to create the update-available prompt view with the given id. It carries the prompt type,
 * whether updates can be performed and an optional deprecation date.
 */
using System;
using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Integrations.Common.UI.Enumerations;
using Dorrilia.Integrations.Common.UI.Interfaces.Messages;

namespace Dorrilia.Plugins.Excel.GUI.Messages
{
    public class ShowUpdateAvailablePromptMessage : ICreateViewMessage
    {
        public ShowUpdateAvailablePromptMessage(Guid id, UpdatePromptType updateAvailablePromptType,
            bool canPerformUpdates = true, DateTime? deprecationDate = default)
        {
            Id = id;
            PromptType = updateAvailablePromptType;
            // Both trailing parameters are optional: the deprecation date defaults to null and
            // canPerformUpdates defaults to true.
            DeprecationDate = deprecationDate;
            CanPerformUpdates = canPerformUpdates;
        }

        public UpdatePromptType PromptType { get; }
        public DateTime? DeprecationDate { get; }
        public bool CanPerformUpdates { get; }
        public Guid Id { get; }
    }
}
