/*
 * Stores a month period as text for Excel and converts it back for the platform, with
 * DateTimeFormatHelper extracting the parts. Input containing "-" and other input take different
 * paths in. The reverse conversion tries a direct month lookup before falling back to joining the
 * year and period parts.
 */
using Dorrilia.Spreadsheet.Sheet;

namespace Dorrilia.Spreadsheet.Excel.Cell.PeriodCells
{
    public class PeriodMonthCell : PeriodCell
    {
        public PeriodMonthCell(ISheet sheet, string value, bool? isWritable = null) : base(sheet, QUATAVIOToExcelPeriodValue(value), Plugins.Data.Models.Formatting.Timespan.TimespanType.Month, isWritable) { }

        private PeriodMonthCell(ISheet sheet, string value, string formula, bool? isWritable = null) : this(sheet, value, isWritable)
        {
            if (!string.IsNullOrWhiteSpace(formula) && formula.StartsWith("="))
            {
                Formula = formula;
            }
        }

        private static string QUATAVIOToExcelPeriodValue(string value)
        {
            // Null or empty input is stored as null.
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }
            else
            {
                // Values containing "-" go through GetMonthYearFromQUATAVIODateTimeString. Others
                // are split into period and year parts joined by a space, as for half-years.
                if (value.Contains("-"))
                {
                    return DateTimeFormatHelper.GetMonthYearFromQUATAVIODateTimeString(value);
                }
                else
                {
                    return string.Format("{0} {1}", DateTimeFormatHelper.GetPeriodPartFromQUATAVIODateTimeString(value), DateTimeFormatHelper.GetYearPartFromQUATAVIODateTimeString(value));
                }
            }
        }

        private static string ExcelToQUATAVIOPeriodValue(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            else
            {
                // GetMonthInQUATAVIOFormatFromPeriod is tried first. Only a null or empty result
                // falls back to the year part followed by the period part, with no separator.
                var monthInSpecial = DateTimeFormatHelper.GetMonthInQUATAVIOFormatFromPeriod(value);

                if (string.IsNullOrEmpty(monthInSpecial))
                {
                    return string.Format("{0}{1}", DateTimeFormatHelper.GetYearPartFromExcelPeriodString(value), DateTimeFormatHelper.GetPeriodPartFromExcelPeriodString(value));
                }
                else
                {
                    return monthInSpecial;
                }
            }
        }

        /// <inheritdoc/>
        public override object GetDorriliaValue()
        {
            return ToDorriliaValue(Value);
        }

        /// <summary>
        /// The stored value's text, or null, is passed to the reverse conversion.
        /// </summary>
        public static object ToDorriliaValue(object value)
        {
            return ExcelToQUATAVIOPeriodValue(value?.ToString());
        }

        private const CellType _cellType = CellType.PeriodMonth;

        public override byte GetCellType => (byte)_cellType;
    }
}
