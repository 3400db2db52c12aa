/*
 * Immutable notice that the dialog with the given Guid closed, with IsCancelled telling whether it
 * was cancelled.
 */
using System;

namespace Dorrilia.Integrations.Common.UI.Messages.DialogMessages
{
    public readonly struct MessageDialogOnClosedMessage
    {
        public MessageDialogOnClosedMessage(Guid guid, bool isCancelled)
        {
            Guid = guid;
            IsCancelled = isCancelled;
        }

        public Guid Guid { get; }

        public bool IsCancelled { get; }
    }
}
