/*
 * Stores a half-year period as "<period part> <year part>" text built by DateTimeFormatHelper. It
 * converts that back to "<year part><period part>" when the platform value is requested.
 */
using Dorrilia.Spreadsheet.Sheet;

namespace Dorrilia.Spreadsheet.Excel.Cell.PeriodCells
{
    public class PeriodHalfYearCell : PeriodCell
    {
        /// <summary>
        /// The platform value is changed to "period year" form before storing, and changed back by
        /// GetDorriliaValue.
        /// </summary>
        public PeriodHalfYearCell(ISheet sheet, string value, bool? isWritable = null) : base(sheet, QUATAVIOToExcelPeriodValue(value), Plugins.Data.Models.Formatting.Timespan.TimespanType.Half_Year, isWritable) { }

        private PeriodHalfYearCell(ISheet sheet, string value, string formula, bool? isWritable = null) : this(sheet, value, isWritable)
        {
            if (!string.IsNullOrWhiteSpace(formula) && formula.StartsWith("="))
            {
                Formula = formula;
            }
        }

        /// <summary>
        /// Null or empty input is stored as null rather than an empty string; otherwise the two
        /// parts are joined by one space.
        /// </summary>
        private static string QUATAVIOToExcelPeriodValue(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }
            else
            {
                return string.Format("{0} {1}", DateTimeFormatHelper.GetPeriodPartFromQUATAVIODateTimeString(value), DateTimeFormatHelper.GetYearPartFromQUATAVIODateTimeString(value));
            }
        }

        /// <summary>
        /// Empty input is returned as is; otherwise the year part comes first and the parts are
        /// joined with no separator.
        /// </summary>
        private static string ExcelToQUATAVIOPeriodValue(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            else
            {
                return string.Format("{0}{1}", DateTimeFormatHelper.GetYearPartFromExcelPeriodString(value), DateTimeFormatHelper.GetPeriodPartFromExcelPeriodString(value));
            }
        }

        /// <inheritdoc/>
        public override object GetDorriliaValue()
        {
            return ToDorriliaValue(Value);
        }

        /// <summary>
        /// Any stored value is converted through its text, so null stays null.
        /// </summary>
        public static object ToDorriliaValue(object value)
        {
            return ExcelToQUATAVIOPeriodValue(value?.ToString());
        }

        private const CellType _cellType = CellType.PeriodHalfYear;

        public override byte GetCellType => (byte)_cellType;
    }
}
