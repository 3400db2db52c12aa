/*
 * Wraps a cell together with the sheet position it was read from, and forwards each cell interface
 * member to the wrapped cell. The wrapper records the sheet's Version at construction, and once
 * that version changes the Position getter throws rather than return a stale coordinate. Members
 * for interfaces the wrapped cell lacks throw InvalidCastException, so callers should check the
 * Has flags first.
 */
using System;
using Dorrilia.CoreLib.Maths2d;
using Dorrilia.Spreadsheet.Cell.Styling;
using Dorrilia.Spreadsheet.Interfaces;
using Dorrilia.Spreadsheet.Sheet;

namespace Dorrilia.Spreadsheet.Cell
{
	/// <summary>
	/// Non-generic form for any ICell; this is also the type IndexedRange stores.
	/// </summary>
	public class PositionedCell : PositionedCell<ICell>
	{
		public PositionedCell(ICell cell, ImmutableVector position)
			: base(cell, position)
		{}
	}

	public class PositionedCell<TCell> : IComparableCell, IHasPosition, IWritableCell, IFormattedCell, IStyledCell
		where TCell : ICell
	{
		private readonly int sheetVersion;
		private readonly ImmutableVector position;

		public PositionedCell(TCell cell, ImmutableVector position)
		{
			if (cell == null) throw new ArgumentNullException(nameof(cell));
			if (cell.Sheet == null) throw new ArgumentException("cell.Sheet may not be null");
			// Rejects both wrapper forms so a position is never layered over another wrapped cell;
			// the next check catches a PositionedCell<T> created directly.
			if (cell is PositionedCell) throw new ArgumentException($"{nameof(cell)} cannot be a {cell.GetType()}");
			if (cell.GetType().IsGenericType && cell.GetType().GetGenericTypeDefinition() == typeof(PositionedCell<>))
				throw new ArgumentException($"{nameof(cell)} cannot be a {cell.GetType()}");

			this.position = position;
			Cell = cell;
			Sheet = cell.Sheet;

			// Snapshot compared by IsValidPosition; e.g. captured as 4 and the sheet later at 5,
			// so Position then throws.
			sheetVersion = cell.Sheet.Version;
		}

		public bool IsValidPosition => (Sheet.Version == sheetVersion);

		public ImmutableVector Position
		{
			get
			{
				if (!IsValidPosition) throw new InvalidOperationException("This Cell can no longer be certain of its position, the Sheet has been modified");

				return position;
			}
		}

		public TCell Cell { get; }
		public ISheet Sheet { get; }

		public bool HasValue => Cell.HasValue;
		public bool HasFormula => Cell.HasFormula;
		public bool HasFormat => Cell.HasFormat;
		public bool HasStyle => Cell.HasStyle;
		public bool HasWritable => Cell.HasWritable;

		public object Value => (Cell as IValueCell ?? (ICell) Cell as IFormulaCell ?? throw new InvalidCastException("Cell is not an IValueCell or IFormulaCell")).Value;
		public string Formula => (Cell as IFormulaCell ?? throw new InvalidCastException("Cell is not an IFormulaCell")).Formula;
		public object GetExcelValue => (Cell as IFormulaCell ?? throw new InvalidCastException("Cell is not an IFormulaCell")).GetExcelValue;
		public string Format => (Cell as IFormattedCell ?? throw new InvalidCastException("Cell is not an IFormattedCell")).Format;

		public CellStyle Style
		{
			get => (Cell as IStyledCell ?? throw new InvalidCastException("Cell is not an IStyledCell")).Style;
			// Writes through to the wrapped cell, so the new style is also seen from the cell
			// itself.
			set => (Cell as IStyledCell ?? throw new InvalidCastException("Cell is not an IStyledCell")).Style = value;
		}

		#region IWritableCell

		/// <summary>
		/// Returns false instead of throwing when the cell lacks IWritableCell, unlike GetCellType
		/// and GetDorriliaValue.
		/// </summary>
		public bool IsWritable => Cell is IWritableCell w && w.IsWritable;
		public byte GetCellType => (Cell as IWritableCell ?? throw new InvalidCastException("Cell is not an IWritableCell")).GetCellType;
		public object GetDorriliaValue() => (Cell as IWritableCell ?? throw new InvalidCastException("Cell is not an IWritableCell")).GetDorriliaValue();

		#endregion

		#region Overrides of Object

		/// <summary>
		/// Reads Position, so it also throws InvalidOperationException once the sheet has changed.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
		public override string ToString() => $"[{Position.X},{Position.Y}] = {Cell}";

		#endregion
	}
}
