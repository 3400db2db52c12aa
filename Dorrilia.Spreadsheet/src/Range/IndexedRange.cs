/*
 * Fixed-shape rectangular view of positioned cells on one sheet, backed by a row-major array
 * indexed in range-relative coordinates. Cells are stored with SetCell and read through the base
 * Array2dView indexer, which calls GetItem with absolute coordinates. Slots that were never set
 * read as empty cells. Equality and hashing use only the sheet ID, offset and size, never the
 * contents.
 */
using System;
using Dorrilia.CoreLib.Collections.Generic2d;
using Dorrilia.CoreLib.Linq2d;
using Dorrilia.CoreLib.Maths2d;
using Dorrilia.Spreadsheet.Cell;
using Dorrilia.Spreadsheet.Sheet;

namespace Dorrilia.Spreadsheet.Range
{
	public class IndexedRange : Array2dView<PositionedCell>, IIndexedRange
	{
		#region Constructors

		public IndexedRange(ISheet sheet, ImmutableRectangle shape)
			: base(shape)
		{
			if (sheet == null) throw new ArgumentNullException(nameof(sheet));

			// A sheet that auto-attaches ranges is told about each range built by this
			// constructor; the array-based constructor does not register.
			if (sheet is IAutoAttachSheet sheetWithAutoAttachRanges)
				sheetWithAutoAttachRanges.RegisterRange(this);

			Sheet = sheet;

			Items = new PositionedCell[shape.Height, shape.Width];
		}

		protected internal IndexedRange(ISheet sheet, PositionedCell[,] items)
			: base(ImmutableVector.Zero, new ImmutableVector(items?.GetColumnCount() ?? 0, items?.GetRowCount() ?? 0))
		{
			if (sheet == null) throw new ArgumentNullException(nameof(sheet));
			if (items == null) throw new ArgumentNullException(nameof(items));
			if (items.GetRowCount() == 0 || items.GetColumnCount() == 0) throw new ArgumentException("items cannot be an empty array");

			Sheet = sheet;

			Items = items;
		}

		#endregion

		#region Properties

		public ISheet Sheet { get; }

		protected PositionedCell[,] Items { get; }

		#endregion

		#region Methods

		public void SetCell(PositionedCell positionedCell)
		{
			if (positionedCell == null) throw new ArgumentNullException(nameof(positionedCell));

			// Reading Position throws InvalidOperationException if the cell's sheet changed since
			// it was wrapped; e.g. offset (3,5) and position (4,7) give relative (1,2), stored at
			// Items[2,1].
			ImmutableVector relativePosition = GetRelativePosition(positionedCell.Position);

			if (!IsInRange(relativePosition)) throw new ArgumentOutOfRangeException($"Relative position {relativePosition} was outside the bounds of this range.");

			Items[relativePosition.Y, relativePosition.X] = positionedCell;
		}

		#endregion

		#region ICellRange<PositionedCell>

		/// <summary>
		/// Returns this range itself, not a copy.
		/// </summary>
		public Array2dView<PositionedCell> ToArray2dView() => this;

		PositionedCell IIndexedRange.this[ImmutableVector relativePosition] => this[relativePosition];

		#endregion

		#region ICellRange

		System.Collections.Generic.IEnumerable<ICellLine> ICellRange.GetRowEnumerable() => throw new NotSupportedException();
		System.Collections.Generic.IEnumerable<ICellLine> ICellRange.GetColumnEnumerable() => throw new NotSupportedException();

		#endregion

		#region Array2dView, IRange

		ImmutableRectangle IRange.Shape => Shape;

		int IRange.X => X;

		int IRange.Y => Y;

		int IRange.Width => Width;

		int IRange.Height => Height;

		ImmutableVector IRange.Offset => Offset;

		ImmutableVector IRange.Size => Size;

		public ImmutableVector GetRelativePosition(ImmutableVector absolutePosition) => absolutePosition - Offset;

		public ImmutableVector GetAbsolutePosition(ImmutableVector relativePosition) => relativePosition + Offset;

		public bool Equals(IRange other)
		{
			if (other == null) return false;

			return Sheet.ID == other.Sheet.ID
				   && Offset == other.Offset
				   && Size == other.Size;
		}

		[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
		public override bool Equals(object obj) => Equals(obj as IRange);

		[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
		public override string ToString() => $"{Sheet.ID} : {Offset}-{Size}";

		/// <summary>
		/// Cached after the first GetHashCode call and reused afterwards.
		/// </summary>
		private int? hashCode;

		public override int GetHashCode() => hashCode ?? (hashCode = new { Sheet.ID, Offset, Size }.GetHashCode()).Value;

		#endregion

		#region Array2dView<PositionedCell>

		protected override PositionedCell GetItem(int absoluteY, int absoluteX)
		{
			ImmutableVector relativePosition = new ImmutableVector(absoluteX - Offset.X, absoluteY - Offset.Y);

			if (!IsInRange(relativePosition)) throw new ArgumentOutOfRangeException($"Absolute position [{absoluteX},{absoluteY}] was outside the bounds of this range.");

			// An unset slot yields a new PositionedCell around a NullCell at the requested
			// absolute position; it is not stored, so each read returns a fresh instance.
			return Items[relativePosition.Y, relativePosition.X] ?? new PositionedCell(new NullCell(Sheet), new ImmutableVector(absoluteX, absoluteY));
		}

		#endregion

		#region Private helpers

		/// <summary>
		/// Relative bounds are half-open: X in [0, Width) and Y in [0, Height).
		/// </summary>
		private bool IsInRange(ImmutableVector relativePosition) => relativePosition.X >= 0 && relativePosition.Y >= 0 && relativePosition.X < Width && relativePosition.Y < Height;

		#endregion
	}
}
