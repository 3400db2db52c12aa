/*
 * Gives an item a read-only vector position, which ICellValueChange builds on.
 */
using Dorrilia.CoreLib.Maths2d;

namespace Dorrilia.Integrations.Excel.Common.Interfaces
{
    public interface IHasPosition
    {
        ImmutableVector Position { get; }
    }
}
