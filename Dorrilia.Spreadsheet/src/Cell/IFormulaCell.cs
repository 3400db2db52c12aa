/*
 * Value cell that also carries a formula string and a separate Excel-facing value.
 */
namespace Dorrilia.Spreadsheet.Cell
{
	public interface IFormulaCell : IValueCell
	{
		string Formula { get; }

		object GetExcelValue { get; }
	}
}
