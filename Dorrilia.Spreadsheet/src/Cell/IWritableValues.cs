/*
 * Exposes typed values, each paired with an array of long dimension members.
 */
using System.Collections.Generic;

namespace Dorrilia.Spreadsheet.Cell
{
	public interface IWritableValues<T>
	{
		IEnumerable<(long[] DimensionMembers, T Value)> Data { get; }
	}
}
