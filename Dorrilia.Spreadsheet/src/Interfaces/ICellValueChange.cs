/*
 * Positioned cell change carrying settable old and new values and a read-only new formula.
 */
using System.Diagnostics.CodeAnalysis;
using Dorrilia.CoreLib.Hashing;
using Dorrilia.CoreLib.Maths2d;

namespace Dorrilia.Spreadsheet.Interfaces
{
	public interface ICellValueChange : IHasPosition
	{
		object OldValue { get; set; }
		object NewValue { get; set; }

		object NewFormula { get; }
	}
}
