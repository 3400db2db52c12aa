#region Using Directives

using System;
using System.Collections.Generic;

#endregion

namespace Dorrilia.Integrations.Connection.Interfaces
{
    /// <summary>
    /// Marker interface to handle Grid and List connections consistently
    /// </summary>
    public interface IConnection : IHasGuid, IHasModelId, IHasWorkspaceId, IHasSheetId
    {
        /// <summary>
        /// IConnection itself adds only these members; the ids come from the inherited interfaces.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Null when the connection belongs to no group.
        /// </summary>
        Guid? GroupId { get; }

        DateTime LastRefreshed { get; }
    }
}
