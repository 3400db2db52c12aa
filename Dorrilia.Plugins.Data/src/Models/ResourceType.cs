using Dorrilia.Plugins.Data.Models.Formatting;
using System;

namespace Dorrilia.Plugins.Data.Models
{
    /// <summary>
    /// Enum for ResourceType
    /// </summary>
    public enum ResourceType
    {
            /// <summary>
            /// Value is unknown.
            /// </summary>
            Unknown,
            /// <summary>
            /// Value is not supported (e.g, workspace).
            /// </summary>
            Unrecognised,
            /// <summary>
            /// Value is member class.
            /// </summary>
            Member_class,
            /// <summary>
            /// Value is member.
            /// </summary>
            Member,
            /// <summary>
            /// Value is member property.
            /// </summary>
            Member_property,
            /// <summary>
            /// Value is dimension.
            /// </summary>
            Dimension,
            /// <summary>
            /// Value is dimension property.
            /// </summary>
            Dimension_property,
            /// <summary>
            /// Value is line item.
            /// </summary>
            Line_item,
            /// <summary>
            /// Value is line item property.
            /// </summary>
            Line_item_property,
            /// <summary>
            /// Value is a module.
            /// </summary>
            Module,
            /// <summary>
            /// Value is a model.
            /// </summary>
            Model,
            /// <summary>
            /// Value is a workspace.
            /// </summary>
            Workspace,
            /// <summary>
            /// Value is a view.
            /// </summary>
            View,
    }
}
