/*
 * A selectable item with an availability flag and its Module.
 */
using Dorrilia.Plugins.Data.Models;

namespace Dorrilia.Plugins.Excel.GUI.Interfaces
{
    public interface IConnectionObject : ISelectable
    {
        bool IsAvailable { get; }
        Module Module { get; }
    }
}
