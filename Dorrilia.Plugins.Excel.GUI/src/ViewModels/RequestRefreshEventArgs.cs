/*
 * Handler signature for refresh requests; handlers receive only the sender.
 */
namespace Dorrilia.Plugins.Excel.GUI.ViewModels
{
    public delegate void RequestRefreshEvent(object sender);
}
