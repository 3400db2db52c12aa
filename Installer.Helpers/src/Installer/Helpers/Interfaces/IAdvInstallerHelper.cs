/*
 * Contract for the updater workflow: finding the updater module from an assembly, checking for
 * ordinary or critical updates synchronously or as tasks, downloading and installing them, and
 * turning an exit code into a message.
 */
using System.Reflection;
using System.Threading.Tasks;

namespace Installer.Helpers.Interfaces
{
    public interface IAdvInstallerHelper
    {
        Task<bool> RunCheckUpdates(string updaterModulePath);
        Task<bool> RunCriticalCheckUpdates(string updaterModulePath);
        bool CriticalUpdatesCheck(string updaterModulePath);
        bool UpdatesCheck(string updaterModulePath);
        string GetUpdaterModulePath(Assembly assemblyInfo);
        bool HasUpdater { get; }
        bool InstallNow(string updaterModulePath, string executingAssembly);
        Task DownloadUpdates(string updaterModulePath);
        bool AreUpdatesAlreadyDownloaded(Assembly assemblyInfo);
        string ReturnError(int decimalExitCode);
    }
}
