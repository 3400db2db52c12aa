using Dorrilia.Spreadsheet.Sheet;

namespace Dorrilia.Spreadsheet.Excel.Cell.PeriodCells
{
    /// <summary>
    /// A positioned wrapper for an excel range that represents a period cell.
    /// </summary>
    public class PeriodYearCell : PeriodCell
    {
        /// <summary>
        /// The byte reported by GetCellType comes from this value, and the cast to byte never
        /// truncates.
        /// </summary>
        private const CellType _cellType = CellType.PeriodYear;

        /// <summary>
        /// Creates a new instance of the <see cref="PeriodYearCell"/> class.
        /// </summary>
        /// <param name="sheet">The sheet the cell is from.</param>
        /// <param name="value">The value to display in the cell e.g. "This is a value".</param>
        /// <param name="isWritable">Whether or not the cell is writable.</param>
        public PeriodYearCell(ISheet sheet, string value, bool? isWritable = null)
            : base(sheet, QUATAVIOToExcelPeriodValue(value), Dorrilia.Plugins.Data.Models.Formatting.Timespan.TimespanType.Year, isWritable)
        {

        }

        /// <summary>
        /// This overload is private, so other classes can only create the cell from a value. A
        /// formula is applied after the chained constructor has run.
        /// </summary>
        private PeriodYearCell(ISheet sheet, string value, string formula, bool? isWritable = null)
            : this(sheet, value, isWritable)
        {
            // Only text that starts with "=" becomes the formula. Anything else leaves the cell
            // with its plain value.
            if (!string.IsNullOrWhiteSpace(formula) && formula.StartsWith("="))
            {
                Formula = formula;
            }
        }

        /// <summary>
        /// Year values are shown exactly as the planning service gives them. The only change is
        /// that empty input becomes null.
        /// </summary>
        private static string QUATAVIOToExcelPeriodValue(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }

            return value;
        }

        /// <summary>
        /// There is no reshaping here, so what the spreadsheet holds is returned as is, including
        /// an empty string.
        /// </summary>
        private static string ExcelToQUATAVIOPeriodValue(string value)
        {
            return value;
        }

        /// <inheritdoc />
        public override object GetDorriliaValue()
        {
            // The value is read back through the same static conversion that external callers use.
            return ToDorriliaValue(Value);
        }

        /// <summary>
        /// Convert the given value to an Dorrilia value for this cells value type. 
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <returns>The Dorrilia value.</returns>
        public static object ToDorriliaValue(object value)
        {
            // ToString is applied to any object first. A null value passes through as null.
            return ExcelToQUATAVIOPeriodValue(value?.ToString());
        }

        /// <inheritdoc />
        public override byte GetCellType => (byte) _cellType;
    }
}
