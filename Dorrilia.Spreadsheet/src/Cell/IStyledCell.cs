/*
 * Cell whose CellStyle can be both read and replaced through a setter.
 */
using Dorrilia.Spreadsheet.Cell.Styling;

namespace Dorrilia.Spreadsheet.Cell
{
	public interface IStyledCell : ICell
	{
		CellStyle Style { get; set; }
	}
}
