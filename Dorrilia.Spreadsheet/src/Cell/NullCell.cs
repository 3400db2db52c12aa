/*
 * Represents an empty cell that belongs to a sheet but reports no value, formula, format, style or
 * writable flag. Both TryParse helpers succeed only for a null value, returning a new NullCell and
 * ignoring every other argument. Any non-null value returns false with a null out cell, so callers
 * can go on to try another cell type.
 */
using System;
using Dorrilia.Spreadsheet.Cell.Styling;
using Dorrilia.Spreadsheet.Sheet;

namespace Dorrilia.Spreadsheet.Cell
{
	public class NullCell : ICell, IStyledCell
	{
		#region Constructors

		public NullCell(ISheet sheet)
		{
			if (sheet == null) throw new ArgumentNullException(nameof(sheet));

			Sheet = sheet;
		}

		#endregion

		public ISheet Sheet { get; }

		public bool HasValue => false;
		public bool HasFormula => false;
		public bool HasFormat => false;
		public bool HasStyle => false;
		public bool HasWritable => false;
		/// <summary>
		/// A style can still be stored here even though HasStyle reports false.
		/// </summary>
		public CellStyle Style { get; set; }

		#region Static Helpers

		public static bool TryParse(ISheet sheet, object value, string format, bool? isWritable, out NullCell cell)
		{
			if (sheet == null) throw new ArgumentNullException(nameof(sheet));

			cell = null;

			if (value == null)
			{
				cell = new NullCell(sheet);
				return true;
			}

			return false;
		}

		public static bool TryParseExcel(ISheet sheet, object value, string formula, string format, bool? isWritable, out NullCell cell)
		{
			if (sheet == null) throw new ArgumentNullException(nameof(sheet));

			cell = null;

			if (value == null)
			{
				cell = new NullCell(sheet);
				return true;
			}

			return false;
		}

		#endregion

		public override string ToString() => nameof(NullCell);
	}
}
