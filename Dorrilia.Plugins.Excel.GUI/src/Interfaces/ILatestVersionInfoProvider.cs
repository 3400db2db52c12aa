/*
 * Supplies one address, as a string, for latest-version information.
 */
namespace Dorrilia.Plugins.Excel.GUI.Interfaces
{
    public interface ILatestVersionInfoProvider
    {
        string LatestVersionInfoUri { get; }
    }
}
