namespace Dorrilia.Plugins.Excel.GUI.Enumerations
{
    /// <summary>
    /// Embedded browser configuration.
    /// </summary>
    public enum EmbeddedBrowser
    {
        EdgeChromium,
        EdgeLegacy,
        InternetExplorer
    }
}
