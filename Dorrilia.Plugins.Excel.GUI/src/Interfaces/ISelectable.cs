/*
 * A selection flag that callers can set, plus a read-only child-selection flag.
 */
namespace Dorrilia.Plugins.Excel.GUI.Interfaces
{
    public interface ISelectable
    {
        bool IsSelected { get; set; }
        bool IsChildSelected { get; }
    }
}
