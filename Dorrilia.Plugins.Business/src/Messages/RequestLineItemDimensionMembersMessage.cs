/*
 * Immutable request naming a line item by workspace and model Guids plus numeric module and line
 * item IDs, with an optional ShowAll flag.
 */
using System;

namespace Dorrilia.Plugins.Business.Messages
{
    /// <summary>
    /// WIP DO NOT USE
    /// </summary>
    public struct RequestLineItemDimensionMembersMessage
    {
        /// <summary>
        /// ShowAll defaults to null rather than false, so a receiver can tell an unset choice from
        /// an explicit one.
        /// </summary>
        public RequestLineItemDimensionMembersMessage(Guid workspaceId, Guid modelId, long moduleId, long lineItemId, bool? showAll = default)
        {
            WorkspaceId = workspaceId;
            ModelId = modelId;
            ModuleId = moduleId;
            LineItemId = lineItemId;
            ShowAll = showAll;
        }

        public Guid WorkspaceId { get; }
        public Guid ModelId { get; }
        public long ModuleId { get; }
        public long LineItemId { get; }
        public bool? ShowAll { get; }
    }
}
