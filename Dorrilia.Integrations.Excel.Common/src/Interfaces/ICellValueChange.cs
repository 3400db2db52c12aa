/*
 * Describes a change to one positioned cell: its old and new values and a read-only new formula.
 */
using Dorrilia.CoreLib.Hashing;

using Dorrilia.CoreLib.Maths2d;

namespace Dorrilia.Integrations.Excel.Common.Interfaces
{
    public interface ICellValueChange : IHasPosition
    {
        object OldValue { get; set; }
        object NewValue { get; set; }

        object NewFormula { get; }
    }
}
