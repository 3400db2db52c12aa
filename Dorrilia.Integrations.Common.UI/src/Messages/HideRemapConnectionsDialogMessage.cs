/*
 * Immutable message carrying only the Guid of the remap connections dialog to hide.
 */
using System;

namespace Dorrilia.Integrations.Common.UI.Messages
{
    public readonly struct HideRemapConnectionsDialogMessage
    {
        public HideRemapConnectionsDialogMessage(Guid guid)
        {
            Guid = guid;
        }

        public Guid Guid { get; }
    }
}
