/*
 * Extends the base cell contract with a read-only format string.
 */
namespace Dorrilia.Spreadsheet.Cell
{
	public interface IFormattedCell : ICell
	{
		string Format { get; }
	}
}
