/*
 * A ribbon control part exposing a read-only enabled flag.
 */
namespace Dorrilia.Plugins.Excel.GUI.Interfaces.Ribbon
{
    public interface IHasIsEnabled
    {
        bool IsEnabled { get; }
    }
}
