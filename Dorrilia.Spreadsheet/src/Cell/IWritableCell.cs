/*
 * Formula cell adding a writable flag, a byte type code and GetDorriliaValue.
 */
namespace Dorrilia.Spreadsheet.Cell
{
	public interface IWritableCell : IFormulaCell
	{
		bool IsWritable { get; }

		byte GetCellType { get; }

		object GetDorriliaValue();
	}
}
