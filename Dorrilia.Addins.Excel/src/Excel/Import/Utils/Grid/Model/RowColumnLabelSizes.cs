/*
 * Holds four read-only integer sizes, a width and height for row labels and for column labels, set
 * once in the constructor and compared by value.
 */
namespace Dorrilia.Addins.Excel.Import.Utils.Grid.Model
{
	public class RowColumnLabelSizes
	{
		public int RowWidth { get; }
		public int RowHeight { get; }
		public int ColumnWidth { get; }
		public int ColumnHeight { get; }

		public RowColumnLabelSizes(int rowWidth, int rowHeight, int columnWidth, int columnHeight)
		{
			RowWidth = rowWidth;
			RowHeight = rowHeight;
			ColumnWidth = columnWidth;
			ColumnHeight = columnHeight;
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as RowColumnLabelSizes);
		}

		/// <summary>
		/// Two instances match only when all four sizes are equal; null, or another type passed
		/// through the object overload, gives false.
		/// </summary>
		public bool Equals(RowColumnLabelSizes other)
		{
			if (other == null)
			{
				return false;
			}

			return RowWidth == other.RowWidth && RowHeight == other.RowHeight &&
			ColumnWidth == other.ColumnWidth && ColumnHeight == other.ColumnHeight;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}
}
