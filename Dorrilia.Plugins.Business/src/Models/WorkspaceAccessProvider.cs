/*
 * Keeps the workspace list last supplied and answers whether a connection's workspace is in it,
 * logging each list change and each refusal caused by a failed check.
 */
using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Integrations.Connection;
using Dorrilia.Plugins.Business.Interfaces;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Logging.LoggingProxy.Interfaces;
using System.Linq;

namespace Dorrilia.Plugins.Business.Models
{
    public class WorkspaceAccessProvider : IWorkspaceAccessProvider
    {
        /// <summary>
        /// Null until SetWorkspaces runs, and set back to null when it is passed null.
        /// </summary>
        private Workspace[] _workspaces;
        private readonly ILoggingProxy _log;

        public WorkspaceAccessProvider(ILoggingFactory<WorkspaceAccessProvider> loggingFactory)
        {
            _log = loggingFactory.Create();
        }

        public void SetWorkspaces(Workspace[] workspaces)
        {
            _workspaces = workspaces;

            if (workspaces == null)
            {
                _log.Info("Workspaces list cleared");
                return;
            }

            _log.Info($"Workspaces list updated with {string.Join(", ", workspaces.Select(w => w.ID.ToString()))}");
        }

        /// <summary>
        /// A connection whose QUATAVIOHash is exactly "unknown" is allowed without looking at the
        /// list; any other needs a workspace with a matching ID.
        /// </summary>
        public bool CheckUserAccess(DorriliaConnection connection)
        {
            // Bypass access check if we are using a file version
            if (connection.QUATAVIOHash != "unknown")
            {
                try
                {
                    // A false result returns here at once without logging; only an exception, such
                    // as Any on a null list, falls through to the error log and the false below.
                    return _workspaces.Any(w => w.ID == connection.WorkspaceID);
                }
                catch
                {
                    //If anything goes wrong during this check return false
                }

                // The ?? guard keeps this log line from throwing again when the list is null.
                _log.Error($"CheckUserAccess returning false early: QUATAVIO server conflict: attempting to access server: '{connection.QUATAVIOHash}' and workspace: {connection.WorkspaceID}. Available workspaces: {string.Join(", ", _workspaces?.Select(w => w.ID.ToString()) ?? System.Array.Empty<string>())}");
                return false;            
            }

            return true;
        }
    }
}
