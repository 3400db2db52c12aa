/*
 * A read-only value-type message that pairs a Guid with a flag for whether the dialog was closed
 * by cancelling; both values are fixed when it is constructed.
 */
using System;

namespace Dorrilia.Integrations.Common.UI.Messages.DialogMessages
{
    public struct ProgressDialogOnClosedMessage
    {
        public ProgressDialogOnClosedMessage(Guid guid, bool isCancelled)
        {
            Guid = guid;
            IsCancelled = isCancelled;
        }
        public Guid Guid { get; }
        public bool IsCancelled { get; }
    }
}
