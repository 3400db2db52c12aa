/*
 * Represents a numeric cell with an Excel-style number format, and both checks and builds such
 * formats. A static constructor compiles one regular expression describing the accepted format
 * strings. TryParse and TryParseExcel create a cell only when the format matches it, and TryParse
 * also demands a numeric value. FormatBuilder offers a chain of calls that each return a fresh
 * copy, so partial builders can be reused, and its ToString emits the format section by section.
 * FormatConfiguration holds the marker characters that the pattern and the builder read.
 */
using Dorrilia.CoreLib;
using Dorrilia.Spreadsheet.Cell;
using Dorrilia.Spreadsheet.Sheet;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Dorrilia.Spreadsheet.Excel.Cell
{
    /// <summary>
    /// A cell which contains a number and format information.
    /// </summary>
    public class NumberCell : ValueCellBase<double?>, IFormattedCell
    {
        /// <summary>
        /// Supported currencies
        /// </summary>
        public enum SupportedCurrencies
        {
            /// <summary>
            /// None carries no StringValue attribute. The other members' symbols feed both the
            /// format pattern and FormatBuilder.Currency.
            /// </summary>
            None,
            [StringValue("£")]
            Sterling,
            [StringValue("$")]
            Dollar,
            [StringValue("€")]
            Euro,
            [StringValue("¥")]
            Yen
        }

        /// <summary>
        /// Assigned only in the static constructor and shared by both parse methods.
        /// </summary>
        private static Regex NumberFormat;
        private const CellType _cellType = CellType.Number;

        static NumberCell()
        {
            // Each currency symbol must be followed by whitespace, so "$ 0.00" takes the
            // leading-symbol branch while "$0.00" does not.
            var currencySymbols = Enum.GetValues(typeof(SupportedCurrencies))
                .Cast<Enum>()
                .Select(x => Regex.Escape(x.ToStringValue()) + "\\s")
                .ToArray();

            // The negative and percent signs come from the current culture at the moment the type
            // is first used. The separators are the fixed FormatConfiguration constants. A later
            // culture change does not rebuild the pattern.
            var negativeSymbol = Regex.Escape(System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NegativeSign);
            var thousandsSeparator = NumberCell.FormatConfiguration.ThousandsSeparator;
            var percentSymbol = Regex.Escape(System.Globalization.CultureInfo.CurrentCulture.NumberFormat.PercentSymbol);
            var decimalSeparator = NumberCell.FormatConfiguration.DecimalSeparator;

            // A section is an optional "(", an optional bracketed tag such as [Red], and an
            // optional negative sign. Next comes either a quoted leading string ending in a space
            // or a currency symbol. Then come the integer markers, an optional decimal part with
            // at least one marker, an optional percent sign, an optional quoted trailing string
            // starting with a space, and an optional ")". For example, "#,##0.00" matches as
            // "#,##0" plus ".00".
            var numFormatPattern =
                @"\(?" +
                @"(?:\[[^\]]+\])?" +
                negativeSymbol + "?" + // negative
                @"(?:""[^""]*(?<= )""" + // leading string
                    @"|" + String.Join("|", currencySymbols) + // leading symbol
                ")?" +
                String.Format(@"[{0}{1}{2}{3}{4}]*", // leading alignment markers
                    NumberCell.FormatConfiguration.DigitMarker,
                    NumberCell.FormatConfiguration.OptionalDigitMarker,
                    thousandsSeparator,
                    NumberCell.FormatConfiguration.AlignedDigitMarker,
                    NumberCell.FormatConfiguration.SpaceMarker) +
                String.Format(@"(?:{0}[{1}{2}{3}{4}]+)?", // decimal separator and trailing alignment markers
                    decimalSeparator,
                    NumberCell.FormatConfiguration.DigitMarker,
                    NumberCell.FormatConfiguration.OptionalDigitMarker,
                    NumberCell.FormatConfiguration.AlignedDigitMarker,
                    NumberCell.FormatConfiguration.SpaceMarker) +
                percentSymbol + "?" +
                @"(?:"" [^""]*"")?" + // trailing string
                @"\)?";

            // The anchored result allows the first section plus up to three more joined by ";". So
            // "0.00;(0.00)" matches, but a fifth section makes the whole format fail.
            numFormatPattern = "^" + numFormatPattern + String.Format(@"(?:;(?:{0})){{0,3}}$", numFormatPattern);

            NumberFormat = new Regex(numFormatPattern.ToString(),
                RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled);
        }

        /// <summary>
        /// A class for number format builders.
        /// </summary>
        public class FormatBuilder
        {
            /// <summary>
            /// A base empty format builder.
            /// </summary>
            internal static readonly FormatBuilder Empty = new FormatBuilder();

            /// <summary>
            /// The constructor is private, so callers start from Empty and every change goes
            /// through Clone. The shared Empty instance is therefore never altered.
            /// </summary>
            private FormatBuilder()
            {
                wholeNumbers = new List<NumberType>();
                decimalNumbers = new List<NumberType>();
            }

            /// <summary>
            /// These fields describe only the current section, and ToString writes them in a fixed
            /// order whatever order the calls came in.
            /// </summary>
            private string prefix = null;
            private bool isNegative = false;
            private string currency = null;
            private bool isGrouped = false;
            private bool hasDecimalPlace = false;
            private List<NumberType> wholeNumbers;
            private List<NumberType> decimalNumbers;

            private bool isPercentage = false;
            private string suffix = null;
            private bool isClosed = false;
            /// <summary>
            /// Chain of earlier sections, each marked closed when NewSection or NewSectionAsClone
            /// moved past it, so each renders with a trailing ";".
            /// </summary>
            FormatBuilder previousSection = null;

            /// <summary>
            /// Types of supported negative sections.
            /// </summary>
            public enum NegativeSectionType
            {
                None,
                Minus,
                Parentheses
            }
            NegativeSectionType negativeSectionType = NegativeSectionType.None;

            /// <summary>
            /// Add a prefix string.
            /// </summary>
            public FormatBuilder Prefix(string prefix)
            {
                var builder = Clone();
                builder.prefix = prefix;
                return builder;
            }

            /// <summary>
            /// Adds a negative section.
            /// </summary>
            public FormatBuilder Negative(NegativeSectionType sectionType = NegativeSectionType.Minus)
            {
                // A repeated call keeps the first section type, so
                // Negative().Negative(NegativeSectionType.Parentheses) still writes a minus sign.
                if (isNegative)
                {
                    return this;
                }

                var builder = Clone();
                builder.isNegative = true;
                builder.negativeSectionType = sectionType;
                return builder;
            }

            /// <summary>
            /// Sets currency.
            /// </summary>
            public FormatBuilder Currency(SupportedCurrencies currency)
            {
                var builder = Clone();
                // The symbol is stored with a trailing space, which the pattern requires after a
                // leading currency symbol.
                builder.currency = currency.ToStringValue() + " ";
                return builder;
            }

            /// <summary>
            /// Adds number.
            /// </summary>
            public FormatBuilder Digit(byte count)
            {
                var builder = Clone();

                // Digits go to the integer part until DecimalPlace has been called, and to the
                // fractional part afterwards. A count of 0 adds nothing.
                if (!builder.hasDecimalPlace)
                {
                    builder.wholeNumbers.AddRange(Enumerable.Range(0, count).Select(_ => NumberType.Digit));
                }
                else
                {
                    builder.decimalNumbers.AddRange(Enumerable.Range(0, count).Select(_ => NumberType.Digit));
                }

                return builder;
            }

            /// <summary>
            /// Adds optional digit.
            /// </summary>
            public FormatBuilder OptionalDigit(byte count)
            {
                var builder = Clone();

                if (!builder.hasDecimalPlace)
                {
                    builder.wholeNumbers.AddRange(Enumerable.Range(0, count).Select(_ => NumberType.OptionalDigit));
                }
                else
                {
                    builder.decimalNumbers.AddRange(Enumerable.Range(0, count).Select(_ => NumberType.OptionalDigit));
                }

                return builder;
            }

            /// <summary>
            /// Adds decimal place.
            /// </summary>
            public FormatBuilder DecimalPlace()
            {
                // Only one decimal point is kept; a second call returns this builder unchanged.
                if (hasDecimalPlace)
                {
                    return this;
                }

                var builder = Clone();
                builder.hasDecimalPlace = true;
                return builder;
            }

            /// <summary>
            /// Adds thousand separator.
            /// </summary>
            public FormatBuilder ThousandSeparator()
            {
                // Grouping is a flag, not a position: ToString always writes the "," after the
                // first integer marker.
                if (isGrouped)
                {
                    return this;
                }

                var builder = Clone();
                builder.isGrouped = true;
                return builder;
            }

            /// <summary>
            /// Adds percentage.
            /// </summary>
            public FormatBuilder Percentage()
            {
                if (isPercentage)
                {
                    return this;
                }

                var builder = Clone();
                builder.isPercentage = true;
                return builder;
            }

            /// <summary>
            /// Adds suffix string.
            /// </summary>
            public FormatBuilder Suffix(string suffix)
            {
                var builder = Clone();
                builder.suffix = suffix;
                return builder;
            }

            /// <summary>
            /// Incrementally adds a new section.
            /// </summary>
            public FormatBuilder NewSection()
            {
                // The current state is copied and closed so it renders with a trailing ";". The
                // returned builder starts empty, with that copy as its previous section.
                var current = Clone();
                current.isClosed = true;

                var newBuilder = new FormatBuilder
                {
                    previousSection = current
                };

                return newBuilder;
            }

            /// <summary>
            /// Incrementally adds a new cloned section.
            /// </summary>
            public FormatBuilder NewSectionAsClone()
            {
                // Works like NewSection, but the next section starts with all of the current
                // settings, so only the differences need adding, e.g.
                // Negative(NegativeSectionType.Parentheses).
                var current = Clone();
                current.isClosed = true;

                var builder = Clone();
                builder.previousSection = current;
                return builder;
            }

            /// <summary>
            /// Example:
            /// OptionalDigit(1).ThousandSeparator().OptionalDigit(2).Digit(1).DecimalPlace().Digit(2)
            /// holds the integer markers #,#,#,0 and writes "#", ",", "##0", "." and "00", giving
            /// "#,##0.00". Any closed earlier sections are written first, each with its ";".
            /// </summary>
            public override string ToString()
            {
                var stringBuilder = new StringBuilder(
                    previousSection?.ToString() ?? String.Empty
                );

                // The sign or opening bracket comes before the prefix and the currency, so
                // Negative(Parentheses) with Dollar starts "($ ".
                if (isNegative)
                {
                    switch (negativeSectionType)
                    {
                        case NegativeSectionType.Minus:
                            stringBuilder.Append(System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NegativeSign);
                            break;

                        case NegativeSectionType.Parentheses:
                            stringBuilder.Append('(');
                            break;
                    }
                }

                if (!String.IsNullOrEmpty(prefix))
                {
                    // The pattern accepts a quoted leading string only if its last character is a
                    // space, so a prefix of "Total " passes TryParse while "Total" does not.
                    stringBuilder.AppendFormat("\"{0}\"", prefix);
                }

                if (!String.IsNullOrEmpty(currency))
                {
                    stringBuilder.Append(currency);
                }

                if (wholeNumbers.Count >= 1)
                {
                    stringBuilder.Append(GetNumberTypeString(wholeNumbers.First()));
                }

                if (isGrouped)
                {
                    // With only one integer marker, an extra "#" follows the comma, so
                    // Digit(1).ThousandSeparator() gives "0,#".
                    stringBuilder.Append(','); // thousands separator after first number
                    if (wholeNumbers.Count == 1)
                    {
                        stringBuilder.Append(GetNumberTypeString(NumberType.OptionalDigit));
                    }
                }

                foreach (var number in wholeNumbers.Skip(1))
                {
                    stringBuilder.Append(GetNumberTypeString(number));
                }

                if (hasDecimalPlace)
                {
                    stringBuilder.Append('.');
                }

                foreach (var number in decimalNumbers)
                {
                    stringBuilder.Append(GetNumberTypeString(number));
                }

                if (isPercentage)
                {
                    stringBuilder.Append("%");
                }

                if (!String.IsNullOrEmpty(suffix))
                {
                    // A quoted trailing string must begin with a space to match the pattern, so a
                    // suffix such as " kg" is accepted.
                    stringBuilder.AppendFormat("\"{0}\"", suffix);
                }

                if (isNegative
                    && negativeSectionType == NegativeSectionType.Parentheses)
                {
                    stringBuilder.Append(')');
                }

                if (isClosed)
                {
                    stringBuilder.Append(FormatConfiguration.SectionMarker.ToString());
                }

                return stringBuilder.ToString();
            }

            /// <summary>
            /// Supported number formatting types.
            /// </summary>
            public enum NumberType
            {
                Digit,
                OptionalDigit,
                AllignedDigit
            }

            private string GetNumberTypeString(NumberType type)
            {
                switch (type)
                {
                    case NumberType.Digit:
                        return FormatConfiguration.DigitMarker.ToString();
                    case NumberType.OptionalDigit:
                        return FormatConfiguration.OptionalDigitMarker.ToString();
                    case NumberType.AllignedDigit:
                        return FormatConfiguration.AlignedDigitMarker.ToString();
                    default:
                        // Not reached for any of the three NumberType members.
                        throw new Exception("dafuq?");
                }
            }

            /// <summary>
            /// The lists are copied with ToList, so adding markers to a clone never changes the
            /// builder it came from. previousSection is shared by reference, and no method modifies
            /// an existing builder.
            /// </summary>
            private FormatBuilder Clone()
            {
                return new FormatBuilder
                {
                    wholeNumbers = this.wholeNumbers.ToList(),
                    decimalNumbers = this.decimalNumbers.ToList(),
                    hasDecimalPlace = this.hasDecimalPlace,
                    isClosed = this.isClosed,
                    prefix = this.prefix,
                    isNegative = this.isNegative,
                    currency = this.currency,
                    isGrouped = this.isGrouped,
                    suffix = this.suffix,
                    isPercentage = this.isPercentage,
                    previousSection = this.previousSection,
                    negativeSectionType = this.negativeSectionType,
                };
            }
        }

        /// <summary>
        /// Returns the shared empty builder. Every modifier returns a copy, so it can serve as a
        /// starting point any number of times.
        /// </summary>
        public static FormatBuilder GetEmptyFormatBuilder() => FormatBuilder.Empty;

        /// <summary>
        /// Attempts to parse an object into a <see cref="NumberCell"/>.
        /// </summary>
        public static bool TryParse(ISheet sheet, object value, string format, bool? isWritable, out NumberCell cell)
        {
            if (sheet is null)
            {
                throw new ArgumentNullException(nameof(sheet));
            }

            cell = null;

            // The comparison is case-insensitive through ToLower, and it runs before the format is
            // looked at.
            if (value?.ToString().ToLower() == "infinity" || value?.ToString().ToLower() == "nan" || value?.ToString().ToLower() == "-infinity")
            {
                // this must be rejected so the ValueCell does the parsing,
                // otherwise all cells with these values will lose their parsed formats
                // DO NOT CHANGE THIS RULE
                return false;
            }

            // A format that fails the compiled pattern, such as "@" or "dd/mm/yyyy", returns false
            // with cell still null.
            if (format == null
                || !NumberFormat.IsMatch(format))
            {
                return false;
            }

            // A null value still yields a cell, carrying the format but no number.
            if (value == null)
            {
                cell = new NumberCell(sheet, null, format, isWritable);
            }
            else
            {
                if (!IsNumeric(value))
                {
                    return false;
                }

                cell = new NumberCell(sheet, Convert.ToDouble(value), format, isWritable);
            }

            return true;
        }

        public static bool TryParseExcel(ISheet sheet, object value, string formula, string format, bool? isWritable, out NumberCell cell)
        {
            if (sheet is null)
            {
                throw new ArgumentNullException(nameof(sheet));
            }

            cell = null;

            if (format == null
                || !NumberFormat.IsMatch(format))
            {
                return false;
            }

            if (value == null)
            {
                cell = new NumberCell(sheet, null, formula, format, isWritable);
            }
            else
            {
                cell = new NumberCell(sheet, Convert.ToDouble(value), formula, format, isWritable);
            }

            return true;
        }

        /// <summary>
        /// True for the built-in integer and floating-point types, for digit characters, and for
        /// strings that Double.TryParse reads under the current culture, e.g. "1,234.5" in en-US
        /// but not "12kg".
        /// </summary>
        private static bool IsNumeric(object value)
        {
            return value is byte
                || value is short
                || value is ushort
                || value is int
                || value is uint
                || value is long
                || value is ulong
                || value is float
                || value is double
                || value is decimal
                || value is char && Char.IsDigit((char)value)
                || value is string s && Double.TryParse(s, out _);
        }

        /// <summary>
        /// The builder is rendered with ToString. A null builder reaches the private constructor as
        /// a null string and throws ArgumentNullException.
        /// </summary>
        public NumberCell(ISheet sheet, double? number, FormatBuilder format, bool? isWritable = null) : this(sheet, number, format?.ToString(), isWritable) { }

        /// <summary>
        /// The format is required here, while number may be null.
        /// </summary>
        private NumberCell(ISheet sheet, double? number, string format, bool? isWritable = null) : base(sheet, number, isWritable)
        {
            if (format is null)
            {
                throw new ArgumentNullException(nameof(format));
            }

            Format = format.ToString();
        }

        /// <summary>
        /// The format check runs first through the chained constructor. The formula is then kept
        /// only when it is non-blank and starts with "=".
        /// </summary>
        private NumberCell(ISheet sheet, double? number, string formula, string format, bool? isWritable = null) : this(sheet, number, format, isWritable)
        {
            if (!String.IsNullOrWhiteSpace(formula) && formula.StartsWith("="))
            {
                Formula = formula;
            }
        }

        /// <summary>
        /// Gets the number format.
        /// </summary>
        public virtual string Format { get; }

        /// <summary>
        /// Gets the cell value.
        /// </summary>
        public override object GetDorriliaValue()
        {
            return ToDorriliaValue(Value);
        }

        /// <summary>
        /// Boxed doubles come back as double and anything else, including null, unchanged.
        /// GetDorriliaValue therefore yields the stored number or null.
        /// </summary>
        public static object ToDorriliaValue(object value)
        {
            if (value is double number)
            {
                return number;
            }

            return value;
        }

        #region ICell methods

        public override byte GetCellType => (byte)_cellType;

        #endregion

        /// <summary>
        /// A static class for number format configuration constants.
        /// </summary>
        public static class FormatConfiguration
        {
            /// <summary>
            /// The pattern takes its digit, space and separator characters from here. FormatBuilder
            /// takes its digit markers and SectionMarker from here, but writes "," and "."
            /// directly. Changing a value here changes which formats TryParse accepts.
            /// </summary>
            public const char DigitMarker = '0';
            public const char OptionalDigitMarker = '#';
            public const char AlignedDigitMarker = '?';
            public const char FractionMarker = '/';
            public const char SpaceMarker = '_';
            public const char SectionMarker = ';';
            public const char DecimalSeparator = '.';
            public const char ThousandsSeparator = ',';
        }
    }
}
