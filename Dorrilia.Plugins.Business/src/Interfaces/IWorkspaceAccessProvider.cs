/*
 * Holds a list of workspaces and decides whether a given connection may be used against it.
 */
using Dorrilia.Integrations.Connection;

namespace Dorrilia.Plugins.Business.Interfaces
{
    public interface IWorkspaceAccessProvider
    {
        void SetWorkspaces(Data.Models.Workspace[] workspaces);

        bool CheckUserAccess(DorriliaConnection connection);
    }
}
