/*
 * Turns a LineItemFormat into .NET formatting inputs. GetNumberFormat builds a custom format
 * string, and GetBasicNumberFormat builds a NumberFormatInfo holding the separators. The format
 * string always uses the ',' and '.' placeholders, which .NET renders with whatever separators the
 * NumberFormatInfo used alongside it holds.
 */
using System.Globalization;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Data.Models.Formatting.Number;

namespace Dorrilia.Office.AddIn.Helpers
{
    /// <summary>.NET number formats for a line item's number format (ConnectionHelper writes table cells with them).</summary>
    public static class QUATAVIOFormatHelper
    {
        /// <summary>A custom format string: grouping, decimal places, currency/percent/custom units and negative marker; "General" when nothing is set.</summary>
        public static string GetNumberFormat(LineItemFormat format)
        {
            var grouped = format.ThousandsMarker != null && format.ThousandsMarker != ThousandsMarker.None;
            // DecimalPlaces of 0 counts as set here, so that format gives "0" rather than
            // "General".
            if (!grouped && format.DecimalPlaces == null && (format.NumberType == null || format.NumberType == NumberType.None))
            {
                return "General";
            }
            // A null DecimalPlaces or 0 adds no decimal part. For example, a Comma marker with 2
            // places gives "#,##0.00".
            var number = (grouped ? "#,##0" : "0") + (format.DecimalPlaces > 0 ? "." + new string('0', format.DecimalPlaces.Value) : string.Empty);
            switch (format.NumberType)
            {
                // Percentage appends %, so the example above becomes "#,##0.00%".
                case NumberType.Percentage:
                    number += "%";
                    break;
                // The currency enum's name is inserted as quoted literal text plus a space before
                // the number. A Currency type with no code, or a Custom type with no units, keeps
                // the bare number.
                case NumberType.Currency when format.CurrencyCode != null && format.CurrencyCode != CurrencyCode.None:
                    number = $"\"{format.CurrencyCode} \"" + number;
                    break;
                case NumberType.Custom when !string.IsNullOrEmpty(format.CustomUnits):
                    // Custom units are quoted literal text, placed before the number for
                    // CustomPrefix and after it otherwise.
                    number = format.NumberDisplayType == DisplayType.CustomPrefix ? $"\"{format.CustomUnits}\"" + number : number + $"\"{format.CustomUnits}\"";
                    break;
            }
            // Parentheses adds a negative section, e.g. "#,##0.00;(#,##0.00)". .NET shows no minus
            // sign in an explicit negative section.
            return format.NegativeMarker == NegativeMarker.Parentheses ? $"{number};({number})" : number;
        }

        /// <summary>The decimal and group separators the format names (the current culture's where it names none).</summary>
        public static NumberFormatInfo GetBasicNumberFormat(LineItemFormat format)
        {
            // Works on a clone, because the current culture's NumberFormat can be read-only and is
            // shared by the thread.
            var info = (NumberFormatInfo)CultureInfo.CurrentCulture.NumberFormat.Clone();
            // Only Comma and Dot change the decimal separator; any other value keeps the
            // culture's. The percent separators are set too, so "%" formats match.
            switch (format.DecimalMarker)
            {
                case DecimalMarker.Comma: info.NumberDecimalSeparator = info.PercentDecimalSeparator = ","; break;
                case DecimalMarker.Dot: info.NumberDecimalSeparator = info.PercentDecimalSeparator = "."; break;
            }
            switch (format.ThousandsMarker)
            {
                case ThousandsMarker.Comma: info.NumberGroupSeparator = info.PercentGroupSeparator = ","; break;
                case ThousandsMarker.Dot: info.NumberGroupSeparator = info.PercentGroupSeparator = "."; break;
                case ThousandsMarker.Space: info.NumberGroupSeparator = info.PercentGroupSeparator = " "; break;
            }
            return info;
        }
    }
}
