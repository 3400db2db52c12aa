/*
 * Base cell contract: the owning sheet plus flags telling which optional data the cell carries.
 */
using Dorrilia.Spreadsheet.Sheet;

namespace Dorrilia.Spreadsheet.Cell
{
	public interface ICell : IHasFormula
	{
		ISheet Sheet { get; }

		bool HasValue { get; }
		bool HasFormat { get; }
		bool HasStyle { get; }
		bool HasWritable { get; }
	}
}
