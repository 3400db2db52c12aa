/*
 * Immutable message carrying a pane key; TaskPaneFactoryBase hides that pane and ignores unknown
 * keys.
 */
using System;

namespace Dorrilia.Integrations.Common.UI.Messages
{
    public readonly struct HideCustomTaskPaneMessage
    {
        public HideCustomTaskPaneMessage(Guid guid)
        {
            Guid = guid;
        }

        public Guid Guid { get; }
    }
}
