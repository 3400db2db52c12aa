/*
 * Anything exposing a 2D position; the sorting and block-grouping helpers rely on it.
 */
using Dorrilia.CoreLib.Maths2d;

namespace Dorrilia.Spreadsheet.Interfaces
{
	public interface IHasPosition
	{
		ImmutableVector Position { get; }
	}
}
