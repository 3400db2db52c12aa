using Dorrilia.Plugins.Business.Interfaces;

namespace Dorrilia.Plugins.Excel.GUI.Classes
{
    /// <summary>
    /// What the pivot dialog's view operations check the user's workspace access with.
    /// </summary>
    public class ViewOperationProvider
    {
        public ViewOperationProvider(IWorkspaceAccessProvider workspaceAccessProvider)
        {
            WorkspaceAccessProvider = workspaceAccessProvider;
        }

        public IWorkspaceAccessProvider WorkspaceAccessProvider { get; }
    }
}
