/*
 * Immutable message carrying only the Guid of the dialog window to close.
 */
using System;

namespace Dorrilia.Integrations.Common.UI.Messages
{
    public readonly struct CloseDialogWindowMessage
    {
        public CloseDialogWindowMessage(Guid guid)
        {
            Guid = guid;
        }

        public Guid Guid { get; }
    }
}
