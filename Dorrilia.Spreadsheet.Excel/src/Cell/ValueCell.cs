using Dorrilia.CoreLib;
using Dorrilia.Plugins.Data.Models.Formatting.Timespan;
using Dorrilia.Spreadsheet.Cell;
using Dorrilia.Spreadsheet.Cell.Styling;
using Dorrilia.Spreadsheet.Sheet;
using System;

namespace Dorrilia.Spreadsheet.Excel.Cell
{
    /// <summary>
    /// A cell which contains a value of unknown type.
    /// </summary>
    public class ValueCell : ValueCellBase<object>
    {
        /// <summary>
        /// The format is ignored and the result is always true, so this accepts any value,
        /// including the NaN and Infinity text that NumberCell.TryParse rejects.
        /// </summary>
        public static bool TryParse(ISheet sheet, object value, string format, bool? isWritable, out ValueCell cell)
        {
            if (sheet is null)
            {
                throw new ArgumentNullException(nameof(sheet));
            }

            cell = null;
            cell = new ValueCell(sheet, value, isWritable);
            return true;
        }

        public static bool TryParseExcel(ISheet sheet, object value, string formula, string format, bool? isWritable, out ValueCell cell)
        {
            if (sheet is null)
            {
                throw new ArgumentNullException(nameof(sheet));
            }

            cell = null;

            cell = new ValueCell(sheet, value, formula, isWritable);
            return true;
        }

        public ValueCell(ISheet sheet, object value, bool? isWritable = null) : base(sheet, value, isWritable)
        {

        }

        /// <summary>
        /// The formula is kept only if it is non-blank and starts with "="; otherwise it is dropped
        /// without error.
        /// </summary>
        public ValueCell(ISheet sheet, object value, string formula, bool? isWritable = null) : this(sheet, value, isWritable)
        {
            if (!String.IsNullOrWhiteSpace(formula) && formula.StartsWith("="))
            {
                Formula = formula;
            }
        }

        private const CellType _cellType = CellType.Value;

        #region ICell methods

        /// <inheritdoc/>
        public override object GetDorriliaValue()
        {
            return ToDorriliaValue(Value);
        }

        public static object ToDorriliaValue(object value)
        {
            return value;
        }

        public override byte GetCellType => (byte)_cellType;

        #endregion
    }
}
