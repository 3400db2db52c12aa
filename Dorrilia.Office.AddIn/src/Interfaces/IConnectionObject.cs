/*
 * A selectable item that exposes its Module and whether it is available.
 */
using Dorrilia.Plugins.Data.Models;

namespace Dorrilia.Office.AddIn.Interfaces
{
    public interface IConnectionObject : ISelectable
    {
        bool IsAvailable { get; }

        Module Module { get; }
    }
}
