/*
 * Represents a hyperlink cell, where Value holds the address, DisplayName the optional label, and
 * Formula rebuilds the Excel HYPERLINK formula from both. TryParse reads either labelled text
 * "[name]address" under the __URL__ format, or a HYPERLINK formula under General. TryParseExcel
 * reads the formula Excel reports. GetDorriliaValue passes the generated formula through
 * TryParseExcelFormulaToDorriliaValue, which accepts only addresses matching URLRegex plus the
 * address-less form.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Dorrilia.Spreadsheet.Cell;
using Dorrilia.Spreadsheet.Sheet;

namespace Dorrilia.Spreadsheet.Excel.Cell
{
  public class LinkCell : ValueCellBase<string>, IFormulaCell
  {
    /// <summary>
    /// Unanchored, so it finds a HYPERLINK call anywhere in the text; it requires a non-empty
    /// address, which is why the address-less form has its own pattern.
    /// </summary>
    private static readonly Regex HyperLinkFormulaLinkRegexp = new Regex(@"=HYPERLINK\(\s*""(?<linkAddress>[^""]+)""(?:,\s*""(?<displayName>[^""]+)""\s*)?\s*\)",
        RegexOptions.IgnoreCase | RegexOptions.Compiled);
    /// <summary>
    /// Matches =HYPERLINK("", "name"), the formula of a cell written without an address.
    /// </summary>
    private static readonly Regex NoAddressHyperLinkFormulaRegexp = new Regex(@"^=HYPERLINK\(\s*""""\s*,\s*""(?<displayName>[^""]+)""\s*\)$",
        RegexOptions.IgnoreCase | RegexOptions.Compiled);
    /// <summary>
    /// The label is greedy, up to the last closing bracket before the address, and the anchored
    /// lazy address takes the rest. Text without a leading bracket is all address.
    /// </summary>
    private static readonly Regex WithoutHyperlinkFormatLinkRegexp = new Regex(@"^(?:\[(?<displayName>.+)\]+)?(?<linkAddress>.*?)$",
        RegexOptions.IgnoreCase | RegexOptions.Compiled);
    /// <summary>
    /// Counts as a URL only for http, https or ftp, a host of word characters and dots, an optional
    /// port of one to five digits, and path segments built from word characters and .%&amp;=_-?.
    /// </summary>
    private static readonly Regex URLRegex = new Regex(@"^(?:https?|ftp)://\w(?:\.?\w)+(?::(\d){1,5})?(?:/[\w.%&=_\-?]+)*/?$",
        RegexOptions.IgnoreCase | RegexOptions.Compiled);

    protected const string _Format = "General";
    private const CellType _cellType = CellType.Link;
    public const string WithoutHyperlinkFormat = @"__URL__";
    #region behavior

    public static bool TryParse(ISheet sheet, object value, string format, bool? isWritable, out LinkCell cell)
    {
      if (sheet == null) throw new ArgumentNullException("sheet");

      cell = null;
      // Null under __URL__ means an empty link cell, checked before the general null rejection.
      if (value == null && format == WithoutHyperlinkFormat)
      {
        cell = new LinkCell(sheet, null, isWritable);
        return true;
      }
      if (value == null || 
        format == null || 
        !(value is string))
      {
        return false;
      }

      if (format == WithoutHyperlinkFormat)
      {
        // Labelled parsing runs only for text that starts with a bracket or contains ://; other
        // __URL__ text ends in false.
        if (((string)value).StartsWith("[") || ((string)value).Contains("://"))
        {
          Match match = WithoutHyperlinkFormatLinkRegexp.Match((string)value);
          if (!match.Success) return false;

          string url = match.Groups["linkAddress"].Value;

          // When the address is not a URL, the cell keeps no address. For example,
          // "[Docs]not-a-url" gives an empty Value and the name "Docs", which writes
          // =HYPERLINK("", "Docs"); the no-address pattern reads that back as "Docs".
          if (!URLRegex.Match(url).Success)
          {
            cell = new LinkCell(
                  sheet,
                  string.Empty,
                  isWritable,
                  !String.IsNullOrEmpty(match.Groups["displayName"].Value)
                    ? FormulaCell.TrimDoubleBrackets(match.Groups["displayName"].Value)
                    : match.Groups["linkAddress"].Value
                  );
            return true;
          }

          cell = new LinkCell(
                  sheet,
                  url,
                  isWritable,
                  FormulaCell.TrimDoubleBrackets(match.Groups["displayName"].Value)
                );
          return true;
        }
      }

      // A General-format formula is taken as is, with no URL check, unlike the service conversion
      // below.
      if (format == _Format
          && ((string)value).StartsWith("=HYPERLINK(\""))
      {
        Match match = HyperLinkFormulaLinkRegexp.Match((string)value);
        if(!match.Success) return false;
        cell = new LinkCell(sheet,
          match.Groups["linkAddress"].Value,
          isWritable,
          match.Groups["displayName"].Value);
        return true;
      }

      return false;
    }

    public static bool TryParseExcel(ISheet sheet, object value, string formula, string format, bool? isWritable, out LinkCell cell)
    {
      if (sheet == null) throw new ArgumentNullException("sheet");

      cell = null;

      // Only the formula is examined, and the display name is kept without bracket trimming.
      if (!string.IsNullOrEmpty(formula) && formula.StartsWith("="))
      {
        Match match = HyperLinkFormulaLinkRegexp.Match((string)formula);
        if (!match.Success) return false;
        cell = new LinkCell(sheet,
                  match.Groups["linkAddress"].Value,
                  isWritable,
                  match.Groups["displayName"].Value);
        return true;
      }

      return false;
    }

    public static bool TryParseExcelFormulaToDorriliaValue(string excelFormula, out string dorriliaValue)
    {
      dorriliaValue = string.Empty;
      if (string.IsNullOrEmpty(excelFormula))
      {
        dorriliaValue = null;
        return true;
      }

      if (!excelFormula.StartsWith("=")) return false;
      // The address-less form is tried first because the main pattern needs an address. Its
      // service value is the bare name, with no brackets.
      Match noAddress = NoAddressHyperLinkFormulaRegexp.Match(excelFormula);
      if (noAddress.Success)
      {
        dorriliaValue = noAddress.Groups["displayName"].Value;
        return true;
      }
      Match match = HyperLinkFormulaLinkRegexp.Match((string)excelFormula);
      if (!match.Success) return false;
      if (!URLRegex.Match(match.Groups["linkAddress"].Value).Success) return false;
      string displayName = match.Groups["displayName"].Value;
      displayName = String.IsNullOrEmpty(displayName) ? string.Empty : $"[{FormulaCell.EscapeSquareBrackets(displayName)}]";
      dorriliaValue = $"{displayName}{match.Groups["linkAddress"].Value}";
      return true;
    }

    /// <summary>
    /// Quotes in the display name are doubled; the address is inserted without escaping, so a quote
    /// in it breaks the produced formula.
    /// </summary>
    private static string ToExcelHyperlink(string url, string displayName)
    {
      // A blank address with an empty name gives a null formula; a name alone produces an empty
      // first argument.
      if(string.IsNullOrWhiteSpace(url) && string.IsNullOrEmpty(displayName))
      {
        return null;
      }
      if (!string.IsNullOrEmpty(url) || !string.IsNullOrEmpty(displayName))
        return @"=HYPERLINK(""" + url + @"""" +
               (string.IsNullOrEmpty(displayName) ? ")" : @", """ + displayName.Replace(@"""", @"""""") + @""")");
      return "";
    }

    private static string GetUrl(string hyperlink)
    {
      return hyperlink.Substring(@"=HYPERLINK(""".Length, hyperlink.Length - @"=HYPERLINK(""".Length - @""")".Length);
    }

    public LinkCell(ISheet sheet, string url, bool? isWritable = null, string displayName = null)
      : base(sheet, url, isWritable)
    {
      // Empty names are stored as null, so Formula leaves out the second argument.
      DisplayName = String.IsNullOrEmpty(displayName) ? null : displayName;
    }

    public string DisplayName { get; set; }

    public override string Formula
    {
      get { return ToExcelHyperlink(Value, DisplayName); }
    }

    public override object GetExcelValue
    {
      get { return Formula; }
    }

    /// <summary>
    /// Built from the generated formula, so the service form round-trips through the same HYPERLINK
    /// pattern as read cells; a cell without an address gives its display name.
    /// </summary>
    public override object GetDorriliaValue() => ToDorriliaValue(Formula);

    public static object ToDorriliaValue(object value)
    {
      if (!TryParseExcelFormulaToDorriliaValue(value?.ToString(), out var result))
        return value;
      return result;
    }

    #endregion

    #region cell methods & properties

    public string Format => _Format;
    public override byte GetCellType => (byte)_cellType;

    #endregion
  }
}
