/*
 * Base for typed value cells that holds the owning sheet, a typed Value, an optional formula and
 * style, and an optional writable flag. Subclasses supply the cell type byte and GetDorriliaValue.
 * IValueCell.Value routes through GetExcelValue, so overriding that changes what untyped callers
 * see while the typed Value stays as stored.
 */
using System;
using Dorrilia.Spreadsheet.Cell.Styling;
using Dorrilia.Spreadsheet.Sheet;

namespace Dorrilia.Spreadsheet.Cell
{
	public abstract class ValueCellBase<T> : IStyledCell, IWritableCell
	{
		/// <summary>
		/// Null means no flag was given: HasWritable is then false and IsWritable reads as false.
		/// </summary>
		private readonly bool? _isWritable;

		public abstract byte GetCellType { get; }

		public abstract object GetDorriliaValue();

		#region Constructors

		protected ValueCellBase(ISheet sheet, T value)
		{
			if (sheet == null) throw new ArgumentNullException(nameof(sheet));

			Sheet = sheet;

			Value = value;
		}

		protected ValueCellBase(ISheet sheet, T value, bool? isWritable)
			: this(sheet, value)
		{
			_isWritable = isWritable;
		}

		#endregion

		#region ICell

		public ISheet Sheet { get; }

		public virtual bool HasValue => this != null;
		public virtual bool HasFormula => this != null && !string.IsNullOrEmpty(Formula);
		public virtual bool HasFormat => this is IFormattedCell;
		public virtual bool HasStyle => this != null;
		public virtual bool HasWritable => this != null && _isWritable != null;

		public CellStyle Style { get; set; }

		#endregion

		public T Value { get; set; }

		public virtual string Formula { get; set; }

		public virtual object GetExcelValue => Value;

		public bool IsWritable => _isWritable == true;

		[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
		object IValueCell.Value => GetExcelValue;

		[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
		public override string ToString() => $"{GetType().Name}: {Value}";
	}
}
