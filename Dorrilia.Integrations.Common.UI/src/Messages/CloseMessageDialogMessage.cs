/*
 * Immutable message carrying only the Guid of the message dialog to close.
 */
using System;

namespace Dorrilia.Integrations.Common.UI.Messages
{
    public readonly struct CloseMessageDialogMessage
    {
        public CloseMessageDialogMessage(Guid guid)
        {
            Guid = guid;
        }

        public Guid Guid { get; }
    }
}
