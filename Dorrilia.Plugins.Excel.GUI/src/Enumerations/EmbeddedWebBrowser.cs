/*
 * Browser kinds that decide which embedded browser template is shown.
 */
namespace Dorrilia.Plugins.Excel.GUI.Enumerations
{
    public enum EmbeddedWebBrowser
    {
        Edge,
        InternetExplorer,
        EdgeChromium
    }
}
