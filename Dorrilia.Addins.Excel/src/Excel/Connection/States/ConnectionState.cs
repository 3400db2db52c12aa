/*
 * Holds the workbook's connection list with the selected id, a created flag and the module
 * permission. The copy constructor builds an updated state from a previous one and a changes
 * object, and GetSelectedConnection looks up the selected id in the list.
 */
using System.Collections.Generic;
using System.Linq;
using Dorrilia.Addins.Excel.States;

namespace Dorrilia.Addins.Excel.Connection.States
{
    /// <summary>
    /// The workbook's connections and the id of the selected one ("" when none).
    /// </summary>
    public class ConnectionState
    {
        public ConnectionState(List<ConnectionModel> connections, string selectedConnection, bool isConnectionCreated, bool modulePermission = true)
        {
            Connections = connections;
            SelectedConnection = selectedConnection;
            IsConnectionCreated = isConnectionCreated;
            ModulePermission = modulePermission;
        }

        /// <summary>
        /// Reads previous directly, so previous must not be null; the selected id and the
        /// permission are picked under the keys "SelectedConnectionId" and "HasAccess", not under
        /// their property names.
        /// </summary>
        public ConnectionState(ConnectionState previous, object changes) : this(
            StateChanges.Pick(changes, nameof(Connections), previous.Connections),
            StateChanges.Pick(changes, "SelectedConnectionId", previous.SelectedConnection),
            StateChanges.Pick(changes, nameof(IsConnectionCreated), previous.IsConnectionCreated),
            StateChanges.Pick(changes, "HasAccess", previous.ModulePermission))
        {
        }

        public List<ConnectionModel> Connections { get; }
        public string SelectedConnection { get; }
        public bool IsConnectionCreated { get; }
        /// <summary>
        /// Whether the user may read the selected connection's module.
        /// </summary>
        public bool ModulePermission { get; }

        public ConnectionModel GetSelectedConnection()
        {
            // Null when the list is null or no id matches; with duplicate ids the first in list
            // order wins.
            return Connections?.FirstOrDefault(c => c.Id == SelectedConnection);
        }
    }
}
