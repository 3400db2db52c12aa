/*
 * The browser engines that can be chosen for embedding: Edge, Internet Explorer or Chromium-based
 * Edge.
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
