/*
 * Read access to the updater's settings: its location, the application folder, identifying values
 * and download settings, with Read and KeyExists defaulting to the "General" section and
 * HasIniFile reporting whether the settings file exists.
 */
namespace Installer.Helpers.Interfaces
{
    public interface IAdvInstallerUpdaterIni
    {
        string updaterLocation { get; }
        string appDir { get; }

        // UniqueKeyParameters
        string ID { get; }
        string applicationName { get; }
        string companyName { get; }
        string applicationVersion { get; }
        //Updater settings
        string downloadsFolder { get; }
        string url { get; }
        string updatesFileName { get; set; }
        string aiuFileName { get; set; }

        string Read(string Key, string Section = "General");
        bool KeyExists(string Key, string Section = "General");
        bool HasIniFile { get; }
    }
}
