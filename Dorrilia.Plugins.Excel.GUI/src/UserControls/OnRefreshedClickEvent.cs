/*
 * Click callback delegate that carries only the sender, with no event arguments.
 */
namespace Dorrilia.Plugins.Excel.GUI.UserControls
{
    public delegate void OnRefreshedClickedEvent(object sender);
}
