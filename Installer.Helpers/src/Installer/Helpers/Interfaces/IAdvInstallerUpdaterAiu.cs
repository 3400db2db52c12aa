/*
 * Read access to one update description: Read and KeyExists look up keys in the "Update" section
 * by default, and properties expose fields such as URL, Size and MD5.
 */
namespace Installer.Helpers.Interfaces
{
    public interface IAdvInstallerUpdaterAiu
    {
        string updaterLocation { get; }
        string Read(string Key, string Section = "Update");
        bool KeyExists(string Key, string Section = "Update");
        string Name { get; }
        string ProductVersion { get; }
        string URL { get; }
        string Size { get; }
        string MD5 { get; }
        string ServerFileName { get; }
        string Flags { get; }
        string Version { get; }
        string Description { get; }
    }
}
