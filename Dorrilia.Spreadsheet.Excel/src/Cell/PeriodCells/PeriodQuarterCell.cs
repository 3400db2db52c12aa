using Dorrilia.Spreadsheet.Sheet;

namespace Dorrilia.Spreadsheet.Excel.Cell.PeriodCells
{
    /// <summary>
    /// A positioned wrapper for an excel range that represents a period cell.
    /// </summary>
    public class PeriodQuarterCell : PeriodCell
    {
        /// <summary>
        /// The byte reported by GetCellType comes from this value. All CellType values are at most
        /// 0x64, so the cast to byte never truncates.
        /// </summary>
        private const CellType _cellType = CellType.PeriodQuarter;

        /// <summary>
        /// Creates a new instance of the <see cref="PeriodQuarterCell"/> class.
        /// </summary>
        /// <param name="sheet">The sheet the cell is from.</param>
        /// <param name="value">The value to display in the cell e.g. "This is a value".</param>
        /// <param name="isWritable">Whether or not the cell is writable.</param>
        public PeriodQuarterCell(ISheet sheet, string value, bool? isWritable = null)
            : base(sheet,  QUATAVIOToExcelPeriodValue(value), Dorrilia.Plugins.Data.Models.Formatting.Timespan.TimespanType.Quarter, isWritable)
        {

        }

        /// <summary>
        /// This overload is private, so other classes can only create the cell from a value. A
        /// formula is applied after the base constructor has already set the converted value.
        /// </summary>
        private PeriodQuarterCell(ISheet sheet, string value, string formula, bool? isWritable = null)
            : this(sheet, value, isWritable)
        {
            // Only text that starts with "=" is kept as a formula. Null, blank or other text is
            // ignored, and the cell keeps the value set by the chained constructor.
            if (!string.IsNullOrWhiteSpace(formula) && formula.StartsWith("="))
            {
                Formula = formula;
            }
        }

        /// <summary>
        /// Converts the planning service's form into the display form the spreadsheet shows. This
        /// is the reverse of ExcelToQUATAVIOPeriodValue.
        /// </summary>
        private static string QUATAVIOToExcelPeriodValue(string value)
        {
            // Both null and empty input become null, so the base cell is given null rather than an
            // empty string.
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }

            // The display form puts the period part first and the year part second, separated by
            // one space. Both parts are read from the same input string.
            return $"{DateTimeFormatHelper.GetPeriodPartFromQUATAVIODateTimeString(value)} {DateTimeFormatHelper.GetYearPartFromQUATAVIODateTimeString(value)}";
        }



        /// <summary>
        /// Converts the spreadsheet's display form back into the planning service's form. The
        /// output is the year part followed directly by the period part, with no separator between
        /// them.
        /// </summary>
        private static string ExcelToQUATAVIOPeriodValue(string value)
        {
            // Unlike the other direction, empty input is returned unchanged, so null stays null
            // and an empty string stays empty.
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            return $"{DateTimeFormatHelper.GetYearPartFromExcelPeriodString(value)}{DateTimeFormatHelper.GetPeriodPartFromExcelPeriodString(value)}";
        }

        /// <inheritdoc />
        public override object GetDorriliaValue()
        {
            // The value is read back through the same conversion that callers outside the cell
            // use, so both paths give the same result.
            return ToDorriliaValue(Value);
        }

        /// <summary>
        /// Convert the given value to an Dorrilia value for this cells value type. 
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <returns>The Dorrilia value.</returns>
        public static object ToDorriliaValue(object value)
        {
            // Any object is first turned into text with ToString. A null value passes through as
            // null.
            return ExcelToQUATAVIOPeriodValue(value?.ToString());
        }

        /// <inheritdoc />
        public override byte GetCellType => (byte) _cellType;
    }
}
