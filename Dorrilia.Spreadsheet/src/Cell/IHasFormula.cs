/*
 * Single flag telling whether a cell carries a formula; ICell inherits it.
 */
namespace Dorrilia.Spreadsheet.Cell
{
	public interface IHasFormula
	{
		bool HasFormula { get; }
	}
}
