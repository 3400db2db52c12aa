/*
 * Wraps a nullable bool as a spreadsheet cell. TryParse and TryParseExcel share one path: a null
 * sheet throws, any format other than exactly "0" returns false, a null value gives an empty cell,
 * and any other value must pass Boolean.TryParse on its ToString text. TryParseExcel differs only
 * in also carrying a formula. The value goes out to Excel as upper-case text and comes back to the
 * platform as a bool.
 */
using Dorrilia.Spreadsheet.Cell;
using Dorrilia.Spreadsheet.Sheet;
using System;

namespace Dorrilia.Spreadsheet.Excel.Cell
{
    public class BooleanCell : ValueCellBase<bool?>, IFormattedCell
    {
        private const string _Format = "0"; // The TRUE/FALSE format overwrites custom formats, and is
                                            // the normal format for Booleans

        public static bool TryParse(ISheet sheet, object value, string format, bool? isWritable, out BooleanCell cell)
        {
            // The sheet is checked before anything else, so a null sheet always throws rather than
            // being reported as a failed parse.
            if (sheet is null)
            {
                throw new ArgumentNullException(nameof(sheet));
            }

            cell = null;

            // The match is exact and case-sensitive, so "0.00" or "General" return false with cell
            // still null.
            if (format == null
              || format != _Format)
            {
                return false;
            }

            if (value == null)
            {
                cell = new BooleanCell(sheet, null, isWritable);
                return true;
            }
            else
            {
                // Boolean.TryParse accepts only true/false text in any case, so true, "TRUE" or "
                // false " parse, while 1 or "yes" return false.
                if (!Boolean.TryParse(value.ToString(), out bool parsed))
                {
                    return false;
                }

                cell = new BooleanCell(sheet, parsed, isWritable);
                return true;
            }
        }

        public static bool TryParseExcel(ISheet sheet, object value, string formula, string format, bool? isWritable, out BooleanCell cell)
        {
            if (sheet is null)
            {
                throw new ArgumentNullException(nameof(sheet));
            }

            cell = null;

            if (format == null
              || format != _Format)
            {
                return false;
            }

            if (value == null)
            {
                cell = new BooleanCell(sheet, null, formula, isWritable);
                return true;
            }
            else
            {
                if (!Boolean.TryParse(value.ToString(), out bool parsed))
                {
                    return false;
                }

                cell = new BooleanCell(sheet, parsed, formula, isWritable);
                return true;
            }
        }

        public BooleanCell(ISheet sheet, bool? value, bool? isWritable = null) : base(sheet, value, isWritable) { }

        /// <summary>
        /// The formula is kept only when it is non-blank and starts with "="; "SUM(A1)" without the
        /// sign is not assigned.
        /// </summary>
        public BooleanCell(ISheet sheet, bool? value, string formula, bool? isWritable = null) : base(sheet, value, isWritable) 
        {
            if (!String.IsNullOrWhiteSpace(formula) && formula.StartsWith("="))
            {
                Formula = formula;
            }
        }

        private const CellType _cellType = CellType.Boolean;

        public string Format => _Format;

        #region ICell methods

        public override byte GetCellType => (byte)_cellType;

        /// <summary>
        /// A true value gives "True" and then "TRUE"; a null value gives null, not an empty string.
        /// </summary>
        public override object GetExcelValue => this.Value?.ToString().ToUpper();

        public override object GetDorriliaValue()
        {
            return ToDorriliaValue(Value);
        }

        /// <summary>
        /// Bools pass straight through. Other values are parsed from their text, so "FALSE" becomes
        /// false, while null or unparsable input such as "maybe" is returned unchanged.
        /// </summary>
        public static object ToDorriliaValue(object value)
        {
            if (value is bool)
            {
                return value;
            }

            if (!Boolean.TryParse(value?.ToString(), out bool parsed))
            {
                return value;
            }

            return parsed;
        }

        #endregion
    }
}
