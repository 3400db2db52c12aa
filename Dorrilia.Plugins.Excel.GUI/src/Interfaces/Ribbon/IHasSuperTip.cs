/*
 * A ribbon control part exposing its super tip text, read-only.
 */
namespace Dorrilia.Plugins.Excel.GUI.Interfaces.Ribbon
{
    public interface IHasSuperTip
    {
        string SuperTip { get; }
    }
}
