/*
 * Update workflow contract; CheckForUpdates takes two optional flags, and both default to false
 * when omitted.
 */
namespace Dorrilia.Plugins.Excel.GUI.Interfaces.Controllers
{
    public interface IUpdatesController
    {
        void CheckForUpdates(bool startUp = false, bool showNoAvailableUpdatesDialog = false);

        void HandleUpdates();

        void InstallNow();

        void SetDownloadUpdatesFlag();
    }
}
