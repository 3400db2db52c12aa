/*
 * Base type for cells that hold a period, such as a week, month or quarter, as text. TryParse
 * accepts a format only if it names a TimespanType and maps a null or -1 value to an empty string.
 * It then hands that text to the subclass for the type, which may reformat it before the base
 * stores it. Every period cell reports "@" as its format; the period kind lives in _timeSpanType
 * and in each subclass's cell type.
 */
using Dorrilia.CoreLib;
using Dorrilia.Plugins.Data.Models.Formatting.Timespan;
using Dorrilia.Spreadsheet.Cell;
using Dorrilia.Spreadsheet.Excel.Cell.PeriodCells;
using Dorrilia.Spreadsheet.Sheet;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Dorrilia.Spreadsheet.Excel.Cell
{
    public class PeriodCell : ValueCellBase<string>, IFormattedCell
    {
        internal const string _Format = "@";

        private readonly TimespanType _timeSpanType;
        private static readonly IEnumerable<string> ValidFormats;

        static PeriodCell()
        {
            ValidFormats = Enum.GetValues(typeof(TimespanType))
                .Cast<Enum>()
                .Select(x => Regex.Escape(x.ToStringValue()));
        }

        public static bool TryParse(ISheet sheet, object value, string format, bool? isWritable, out PeriodCell cell)
        {
            if (sheet is null)
            {
                throw new ArgumentNullException(nameof(sheet));
            }

            var timeSpanType = default(TimespanType);
            cell = null;

            // Both checks must pass: the format has to be one of ValidFormats and must also
            // resolve through its StringValue attribute to a TimespanType.
            if (format == null
                || !ValidFormats.Contains(format)
                || !format.TryParseStringValueAttribute(out timeSpanType))
            {
                return false;
            }

            string parsedValue;

            // Either null or a value whose text is the integer -1 (e.g. -1 or "-1") gives
            // String.Empty. The half-year and month cells then store that as null.
            if (value == null || (Int32.TryParse(value.ToString(), out var v) && v == -1))
            {
                parsedValue = String.Empty;
            }
            else
            {
                parsedValue = value?.ToString();
            }

            switch (timeSpanType)
            {
                case TimespanType.Week:
                    cell = new PeriodWeekCell(sheet, parsedValue, isWritable);
                    return true;
                case TimespanType.Year:
                    cell = new PeriodYearCell(sheet, parsedValue, isWritable);
                    return true;
                case TimespanType.Month:
                    cell = new PeriodMonthCell(sheet, parsedValue, isWritable);
                    return true;
                case TimespanType.Quarter:
                    cell = new PeriodQuarterCell(sheet, parsedValue, isWritable);
                    return true;
                case TimespanType.Half_Year:
                    cell = new PeriodHalfYearCell(sheet, parsedValue, isWritable);
                    return true;
                // TimespanType members without a case here return false with cell still null.
                default:
                    return false;
            }
        }

        public PeriodCell(ISheet sheet, string value, TimespanType timeSpanType, bool? isWritable = null) : base(sheet, value, isWritable)
        {
            _timeSpanType = timeSpanType;
            Value = value;
        }

        public string Format => _Format;

        #region ICell methods

        /// <inheritdoc/>
        public override object GetDorriliaValue()
        {
            return Value;
        }

        private const CellType _cellType = CellType.Period;

        public override byte GetCellType => (byte)_cellType;

        #endregion
    }
}
