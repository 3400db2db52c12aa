namespace Dorrilia.Integrations.Common.Settings.Interfaces
{
    /// <summary>
    /// Developer options handed to the pivot dialog's web browser. No option is stored in the settings file.
    /// </summary>
    public interface IDeveloperSettings
    {
    }
}
