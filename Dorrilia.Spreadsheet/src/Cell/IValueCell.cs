/*
 * Cell exposing its value as an untyped object, whatever the concrete cell type.
 */
namespace Dorrilia.Spreadsheet.Cell
{
	public interface IValueCell : ICell
	{
		object Value { get; }
	}
}
