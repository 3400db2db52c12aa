/*
 * Holds plain text with an optional style. TryParse and TryParseExcel apply different acceptance
 * rules. TryParse checks the format against a fixed list of text-like formats and period names,
 * then takes any value as text. TryParseExcel ignores that list and decides from the value's type
 * and whether the format is "@". Whatever the incoming format, Format always reports "@".
 */
using Dorrilia.CoreLib;
using Dorrilia.Plugins.Data.Models.Formatting.Timespan;
using Dorrilia.Spreadsheet.Cell;
using Dorrilia.Spreadsheet.Cell.Styling;
using Dorrilia.Spreadsheet.Sheet;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Dorrilia.Spreadsheet.Excel.Cell
{
    /// <summary>
    /// A cell which contains a simple <see cref="string"/> value and format information.
    /// </summary>
    public class TextCell : ValueCellBase<string>, IFormattedCell, IStyledCell
    {
        public const string _Format = "@";

        private static readonly IEnumerable<string> ValidFormats;

        static TextCell()
        {
            // Period names are compared by exact string, unescaped, so each one matches its
            // format as given.
            ValidFormats = new string[] { "__EMAIL__", "__URL__", _Format }
                .Concat(
                    Enum.GetValues(typeof(TimespanType))
                        .Cast<Enum>()
                        .Select(x => x.ToStringValue())
                );
        }

        public static bool TryParse(ISheet sheet, object value, string format, bool? isWritable, out TextCell cell)
        {
            if (sheet is null)
            {
                throw new ArgumentNullException(nameof(sheet));
            }

            cell = null;

            // Formats such as "__EMAIL__", "__URL__", "@" or a period name pass, while a number
            // format like "0.00" returns false.
            if (format == null || !ValidFormats.Contains(format))
            {
                return false;
            }

            // Strings and null are stored as given. Any other value is stored by ToString, so 5
            // becomes "5".
            if (value == null || value is string)
            {
                cell = new TextCell(sheet, (string)value, isWritable);
                return true;
            }
            else
            {
                cell = new TextCell(sheet, value.ToString(), isWritable);
                return true;
            }
        }

        public static bool TryParseExcel(ISheet sheet, object value, string formula, string format, bool? isWritable, out TextCell cell)
        {
            if (sheet is null)
            {
                throw new ArgumentNullException(nameof(sheet));
            }

            cell = null;

            // Traced cases: a string is accepted with any format, even null. Null is accepted only
            // with "@". A non-string such as 5 is accepted only with "@" and becomes "5". Null
            // with "0" falls through to false.
            if (value == null || value is string || format == _Format)
            {
                if (value == null && format == _Format || value is string)
                {
                    cell = new TextCell(sheet, (string)value, formula, isWritable);
                    return true;
                }
                else if (format == _Format)
                {
                    cell = new TextCell(sheet, value.ToString(), formula, isWritable);
                    return true;
                }
            }

            return false;
        }

        public TextCell(ISheet sheet, string value, bool? isWritable = null) : base(sheet, value, isWritable)
        {
            Value = value;
        }

        public TextCell(ISheet sheet, string value, string formula, bool? isWritable = null) : this(sheet, value, isWritable)
        {
            // The formula is kept only when it is non-blank and starts with "="; otherwise it is
            // not assigned.
            if(!String.IsNullOrWhiteSpace(formula) && formula.StartsWith("="))
            {
                Formula = formula;
            }
        }

        private const CellType _cellType = CellType.Text;

        public string Format => _Format;

        #region ICell methods

        /// <inheritdoc/>
        public override object GetDorriliaValue()
        {
            return ToDorriliaValue(Value);
        }

        /// <summary>
        /// Null stays null, and any other value is returned as its ToString text.
        /// </summary>
        public static object ToDorriliaValue(object value)
        {
            if (value == null)
            {
                return null;
            }

            return value.ToString();
        }

        public override byte GetCellType => (byte)_cellType;

        #endregion

        /// <inheritdoc />
        public CellStyle Style { get; set; }
    }
}
