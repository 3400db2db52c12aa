/*
 * Maps a service display format to an Excel number format code. GetFormat dispatches on the
 * runtime type of the format, and GetNumberFormat builds a positive;negative;zero section code
 * from the number settings. Text formats whose content is a formula, colour, image or e-mail get
 * "General" instead of "@".
 */
using System.Globalization;
using System.Net;
using Quatavio.Service.Client.BModel;
using Quatavio.Service.Client.BModel.DerivedFormats;

namespace Dorrilia.Addins.Excel.Import.Utils.Grid.Format
{
    public static class FormattingHelper
    {
        /// <summary>
        /// Returns the excel format corresponding to the dorrilia format
        /// </summary>
        /// <param name="format">dorrilia format</param>
        /// <returns>excel format string</returns>
        public static string GetFormat(Quatavio.Service.Client.BModel.DerivedFormats.DerivedFormat format)
        {
            // The checks run in order and the first match wins. A format of any other type gives
            // null.
            if (format is NumberFormat)
            {
                return GetNumberFormat(format);
            }
            if (format is DateFormat)
            {
                return GetDateFormat();
            }
            if (format is DateTimeFormat)
            {
                return GetDateTimeFormat();
            }
            if (format is TextFormat)
            {
                // "@" would store a formula such as the generated HYPERLINK as literal text.
                // "General" lets Excel evaluate it.
                if (IsTextSpecificFormat(format))
                {
                    return GetFormulaFormat();
                }               
                return GetTextFormat();
            }
            if (format is BooleanFormat)
            {
                return GetBooleanFormat();
            }
            return null;
        }

       
        public static string GetBooleanFormat()
        {
            // "0" shows a numeric boolean without decimals.
            return "0";
        }

        public static string GetDateFormat()
        {
            // The pattern depends on the culture of the running process, so the same workbook
            // built under different cultures gets different date codes.
            return CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
        }

        public static string GetDateTimeFormat()
        {
            // Date-times get the text format, so their values appear as written, not converted to
            // Excel serial dates.
            return "@";
        }

        public static string GetTextFormat()
        {
            return "@";
        }

        public static string GetNoFormat()
        {
            return "";
        }

        public static string GetFormulaFormat()
        {
            return "General";
        }
        public static string GetNumberFormat(Quatavio.Service.Client.BModel.DerivedFormats.DerivedFormat format)
        {
            var numberFormat = (NumberFormat) format;
            // Each '+' is first turned into "&#43;" so UrlDecode does not turn it into a space.
            // HtmlDecode then restores it: "a+b%20c" becomes "a+b c". The decoded value is written
            // back onto the passed format object.
            numberFormat.CustomUnits = WebUtility.HtmlDecode(WebUtility.UrlDecode(numberFormat.CustomUnits?.Replace("+", "&#43;")));
            var outputFormat = "";
            // Dorrilia best-fit.  Chosen, because fast parse times and 15 SDs are probably surplus to requirements
            if (numberFormat.MinimumSignificantDigits > -1 
                && numberFormat.GroupingSeparator == GroupingSeparator.None
                && numberFormat.UnitsDisplayType == UnitsDisplayType.None
                && numberFormat.NegativeNumberNotation == NegativeNumberNotation.MinusSign
                && numberFormat.ZeroFormat == ZeroFormat.Zero)
            {
                // "General" shows as many digits as fit, without a fixed number of decimals.
                outputFormat = "General";
            }
            else
            {
                var units = "";
                var postunits = "";
                var decimals = "";
                var zeroSection = "";
                var grouping = "";
                var customUnitsString = numberFormat.CustomUnits;

                if (customUnitsString != null)
                {
                    // A double quote would end the quoted literal in the format code, so it is
                    // replaced by two single quotes.
                    customUnitsString = customUnitsString.Replace("\"", "''");
                }

                switch (numberFormat.UnitsDisplayType)
                {
                    case UnitsDisplayType.CurrencyCode:
                        // Quoting makes Excel print the code literally, for example "GBP" 1,234.
                        units += "\"" + numberFormat.CurrencyCode + "\" ";
                        break;
                    case UnitsDisplayType.CurrencySymbol:
                        // A backslash makes Excel show the next character literally. Codes whose
                        // symbol is shared get a quoted country prefix, for example "AU"\$.
                        string slash = "\\";
                        switch (numberFormat.CurrencyCode)
                        {
                            case "USD":
                                units += slash + '$';
                                break;
                            case "EUR":
                                units += slash + '€';
                                break;
                            case "AUD":
                                units += "\"AU\"" + slash + '$';
                                break;
                            case "CAD":
                                units += "\"CA\"" + slash + '$';
                                break;
                            case "CNY":
                                units += "\"CN\"" + slash + '¥';
                                break;
                            case "GBP":
                                units += slash + '£';
                                break;
                            case "HKD":
                                units += "\"HK\"" + slash + '$';
                                break;
                            case "JPY":
                                units += "\"JP\"" + slash + '¥';
                                break;
                            default:
                                units += "\"" + numberFormat.CurrencyCode + "\"";
                                break;
                        }
                        // Separates the symbol from the number, giving "\$ " for USD.
                        units += " ";
                        break;
                    case UnitsDisplayType.CustomPrefix:
                        units += "\"" + customUnitsString + "\" ";
                        break;
                    case UnitsDisplayType.CustomSuffix:
                        postunits +=  " \"" +customUnitsString+"\"";
                        break;
                    case UnitsDisplayType.PercentageSuffix:
                        postunits += '%';
                        break;
                    case UnitsDisplayType.None:
                        break;
                }

                string decimalPlaces = "";
                if (numberFormat.DecimalPlaces > 0)
                {
                    // DecimalPlaces 3 gives ".000". With no decimal places set, a positive
                    // MinimumSignificantDigits still gives two decimals.
                    decimalPlaces += ".0";
                    for (int i = 1; i < numberFormat.DecimalPlaces; i++)
                    {
                        decimalPlaces += 0;
                    }
                }
                else if (numberFormat.MinimumSignificantDigits > 0)
                {
                    decimalPlaces += ".00";
                }

                switch (numberFormat.ZeroFormat)
                {
                    case ZeroFormat.Blank:
                        // An empty third section makes Excel show nothing for zero.
                        zeroSection = "";
                        break;
                    case ZeroFormat.Hyphen:
                        zeroSection = "-";
                        break;
                    case ZeroFormat.Zero:
                        // The zero section uses the mask "0" so that zero is shown with the same
                        // units and decimals, for example "\$ 0.00".
                        zeroSection = units + "0" + decimalPlaces +  postunits;
                        break;
                }

                // The comma is added for any grouping separator but None. With the comma the mask
                // is "#,##0"; without it, "###0".
                if (numberFormat.GroupingSeparator != GroupingSeparator.None)
                {
                    grouping = "," ;
                }
                string positiveNumberNotation = units + "#" + grouping + "##0" + decimalPlaces + postunits;
                // Excel reads the three sections as positive;negative;zero. For USD symbol,
                // grouping, two decimals, parentheses and Zero, the result is "\$ #,##0.00;(\$
                // #,##0.00);\$ 0.00". Any other notation value leaves the result empty.
                switch (numberFormat.NegativeNumberNotation)
                {
                    case NegativeNumberNotation.MinusSign:
                        outputFormat = positiveNumberNotation + ";-" + positiveNumberNotation + ";" + zeroSection;
                        break;
                    case NegativeNumberNotation.Parentheses:
                        outputFormat = positiveNumberNotation + ";(" + positiveNumberNotation + ");" + zeroSection;
                        break;
                }
            }
            return outputFormat;
        }


        public static bool IsTextSpecificFormat(Quatavio.Service.Client.BModel.DerivedFormats.DerivedFormat format)
        {
            if (format is TextFormat)
            {
               
                    var textFormat = (TextFormat)format;
                    // These four text types hold content that Excel must interpret rather than
                    // show as plain text. Every other text type, and every non-text format, gives
                    // false.
                    return textFormat.TextType == TextType.Formula || 
                           textFormat.TextType == TextType.Color || 
                           textFormat.TextType == TextType.Image || 
                           textFormat.TextType == TextType.Email;
              
            }
            return false;
        }
        
    }
}
