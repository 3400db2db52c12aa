/*
 * A read-only value-type message whose only content is a Guid, fixed when it is constructed.
 */
using System;

namespace Dorrilia.Integrations.Common.UI.Messages
{
    public struct CloseProgressDialogMessage
    {
        public CloseProgressDialogMessage(Guid guid)
        {
            Guid = guid;
        }
        public Guid Guid { get; }
    }
}
