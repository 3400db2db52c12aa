/*
 * A ribbon control part exposing its label text, read-only.
 */
namespace Dorrilia.Plugins.Excel.GUI.Interfaces.Ribbon
{
    public interface IHasLabel
    {
        string Label { get; }
    }
}
