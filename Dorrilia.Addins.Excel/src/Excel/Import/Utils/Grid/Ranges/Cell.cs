/*
 * A row and column position that is compared by value.
 */
namespace Dorrilia.Addins.Excel.Import.Utils.Grid.Ranges
{
	public class Cell
	{
		public int Row;
		public int Column;

		public Cell(int row, int column)
		{
			Row = row;
			Column = column;
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as Cell);
		}

		public bool Equals(Cell other)
		{
			if (other == null)
			{
				return false;
			}

			return Row == other.Row && Column == other.Column;
		}

		public override int GetHashCode()
		{
			unchecked
			{
				// Mixes both coordinates, e.g. row 2, column 5 gives 794 ^ 5 = 799; unchecked lets
				// large rows wrap instead of throwing.
				return (Row * 397) ^ Column;
			}
		}
	}
}
