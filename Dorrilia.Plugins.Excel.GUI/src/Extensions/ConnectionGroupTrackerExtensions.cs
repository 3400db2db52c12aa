/*
 * Resolves the connection ids that an operation should cover. A grouped connection expands to
 * every member of its group via the tracker; an ungrouped one yields just itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorrilia.Integrations.Connection;
using Dorrilia.Plugins.Excel.GUI.Interfaces;

namespace Dorrilia.Plugins.Excel.GUI.Extensions
{
  public static class ConnectionGroupTrackerExtensions
  {
    /// <summary>
    /// Without a group id, the tracker is not consulted and the single given id is returned. With
    /// one, `connectionId` is ignored and the group's members are listed. The result is a lazy
    /// `Select`, evaluated on enumeration.
    /// </summary>
    public static IEnumerable<Guid> GetAllConnectionIds(this IHasConnectionGroupTracker myObj, Guid connectionId, Guid? groupId)
    {
      if (!groupId.HasValue)
      {
        IEnumerable<Guid> ids = new[] { connectionId };
        return ids;
      }

      (_, IEnumerable<DorriliaConnection> conns) = myObj.ConnectionGroupTracker.GetGroupedConnectionsById(groupId.Value);
      return conns.Select(c => c.Guid);
    }

    /// <summary>
    /// Prefers the active connection's group, otherwise returns the active connection's own id.
    /// With no active connection, the result is an empty array.
    /// </summary>
    public static IEnumerable<Guid> GetAllConnectionIdsForActiveConnection(this IHasConnectionGroupTracker myObj)
    {
      Guid? groupId = myObj.ConnectionGroupTracker.ConnectionSheetTrackerViewModel.ActiveConnection?.GroupId;
      if (groupId is { } gid)
      {
        (_, IEnumerable<DorriliaConnection> conns) = myObj.ConnectionGroupTracker.GetGroupedConnectionsById(gid);
        return conns.Select(c => c.Guid);
      }

      Guid? connectionId = myObj.ConnectionGroupTracker.ConnectionSheetTrackerViewModel.ActiveConnection?.Guid;
      return connectionId.HasValue ? new[] { connectionId.Value } : Array.Empty<Guid>();
    }
  }
}
