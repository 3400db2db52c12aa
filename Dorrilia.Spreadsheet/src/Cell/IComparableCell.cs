using Dorrilia.Spreadsheet.Interfaces;

namespace Dorrilia.Spreadsheet.Cell
{
	/// <summary>
	/// A cell whose Excel value (and formula) can be compared with the value last read from the server.
	/// </summary>
	public interface IComparableCell : IHasPosition, IHasFormula
	{
		string Formula { get; }

		object GetExcelValue { get; }
	}
}
