/*
 * A ribbon control part exposing its screen tip text, read-only.
 */
namespace Dorrilia.Plugins.Excel.GUI.Interfaces.Ribbon
{
    public interface IHasScreenTip
    {
        string ScreenTip { get; }
    }
}
