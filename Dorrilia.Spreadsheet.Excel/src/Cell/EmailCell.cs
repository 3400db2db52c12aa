/*
 * Represents an email cell, stored as an address plus an optional display name and written to
 * Excel as a HYPERLINK formula with a mailto: target. TryParse reads the service side: either
 * labelled text under the __EMAIL__ format, or a HYPERLINK formula under General. TryParseExcel
 * reads the formula Excel reports. GetDorriliaValue rebuilds the formula and turns it back into
 * "[name]mailto:address".
 */
using System;
using System.Net;
using System.Text.RegularExpressions;
using Dorrilia.Spreadsheet.Cell;
using Dorrilia.Spreadsheet.Sheet;

namespace Dorrilia.Spreadsheet.Excel.Cell
{
  public class EmailCell : ValueCellBase<string>, IFormulaCell
  {
    /// <summary>
    /// Same layout as the link pattern, but the target is either empty or mailto: followed by the
    /// address, and the prefix is not captured.
    /// </summary>
    private static Regex HyperlinkedEmailPattern = new Regex(@"=HYPERLINK\(\s*""(?:mailto:(?<emailAddress>[^""]+))?""(?:,\s*""(?<displayName>[^""]+)""\s*)?\s*\)",
            RegexOptions.IgnoreCase | RegexOptions.Compiled);
    /// <summary>
    /// Matches either a bracketed label alone, or an optional bracketed label followed by mailto:
    /// and the rest of the text as the address. Doubled brackets in the label are kept here and
    /// collapsed later by TrimDoubleBrackets.
    /// </summary>
    private static Regex LabelledEmailPattern = new Regex(@"^((\[(?<displayName>.+)\])|((?:\[(?<displayName>.*)\]+)?mailto:(?<emailAddress>.*?)))$",
            RegexOptions.IgnoreCase | RegexOptions.Compiled);

    protected const string _Format = "General";
    private const CellType _cellType = CellType.Email;
    public const string WithoutHyperlinkFormat = @"__EMAIL__";
    #region behavior

    public static bool TryParse(ISheet sheet, object value, string format, bool? isWritable, out EmailCell cell)
    {
      if (sheet == null) throw new ArgumentNullException("sheet");

      cell = null;
      // Null under __EMAIL__ means an empty email cell, so this check must come before the null
      // rejection below.
      if (value == null && format == WithoutHyperlinkFormat)
      {
        cell = new EmailCell(sheet, null, isWritable);
        return true;
      }
      if (format == null || value == null || !(value is string)) return false;
      if (format == WithoutHyperlinkFormat)
      {
        // Other __EMAIL__ text falls through to the General check, which cannot match, so the
        // method returns false.
        if (((string)value).StartsWith("mailto:") || ((string)value).StartsWith("["))
        {
          Match match = LabelledEmailPattern.Match((string)value);
          if (!match.Success) return false;
          // With no label, the display name becomes the URL-decoded address; WebUtility.UrlDecode
          // also turns '+' into a space.
          cell = new EmailCell(sheet,
            match.Groups["emailAddress"].Value,
            isWritable, 
            String.IsNullOrEmpty(match.Groups["displayName"].Value)
              ? WebUtility.UrlDecode(match.Groups["emailAddress"].Value)
              : FormulaCell.TrimDoubleBrackets(match.Groups["displayName"].Value)
            );
          return true;
        }
      }

      // A General-format value counts only if it begins exactly with =HYPERLINK("mailto:. Its name
      // is used as matched, with no decoding or bracket trimming.
      if (format == _Format
          && ((string)value).StartsWith(@"=HYPERLINK(""mailto:"))
      {
        Match match = HyperlinkedEmailPattern.Match((string)value);
        if (!match.Success) return false;
        cell = new EmailCell(sheet,
          match.Groups["emailAddress"].Value,
          isWritable,
          match.Groups["displayName"].Value);
        return true;
      }

      return false;
    }

    public static bool TryParseExcel(ISheet sheet, object value, string formula, string format, bool? isWritable, out EmailCell cell)
    {
      if (sheet == null) throw new ArgumentNullException("sheet");

      cell = null;

      // Only the formula is examined; a formula that is not a mailto HYPERLINK returns false.
      if (!string.IsNullOrEmpty(formula) && formula.StartsWith("="))
      {
        Match match = HyperlinkedEmailPattern.Match((string)formula);
        if (!match.Success) return false;
        cell = new EmailCell(sheet,
                  match.Groups["emailAddress"].Value,
                  isWritable,
                  String.IsNullOrEmpty(match.Groups["displayName"].Value)
                    ? System.Net.WebUtility.UrlDecode(match.Groups["emailAddress"].Value)
                    : FormulaCell.TrimDoubleBrackets(match.Groups["displayName"].Value));
        return true;
      }

      return false;
    }
    /// <summary>
    /// Null or empty input succeeds with a null value, and text not starting with = fails. A match
    /// becomes "[name]mailto:address", with the brackets in the name doubled.
    /// </summary>
    public static bool TryParseExcelFormulaToDorriliaValue(string excelFormula, out string dorriliaValue)
    {
      dorriliaValue = string.Empty;
      if (string.IsNullOrEmpty(excelFormula))
      {
        dorriliaValue = null;
        return true;
      }

      if (!excelFormula.StartsWith("="))
        return false;
      Match match = HyperlinkedEmailPattern.Match((string)excelFormula);
      if (!match.Success) return false;
      string displayName = match.Groups["displayName"].Value;
      displayName = String.IsNullOrEmpty(displayName) ? string.Empty : $"[{FormulaCell.EscapeSquareBrackets(displayName)}]";
      // An empty target with a name gives only the label: =HYPERLINK("", "Team") yields "[Team]".
      dorriliaValue = string.IsNullOrEmpty(match.Groups["emailAddress"].Value) && !string.IsNullOrEmpty(displayName)
        ? displayName
        : $@"{displayName}mailto:{match.Groups["emailAddress"].Value}";
      return true;
    }

    private static string ToExcelEmail(string address, string displayName)
    {
      // For example, address a@b with name Ann gives =HYPERLINK("mailto:a@b", "Ann"). The mailto:
      // prefix is added only when an address exists.
      if (string.IsNullOrWhiteSpace(address) && string.IsNullOrWhiteSpace(displayName))
      {
        return null;
      }
      if (!string.IsNullOrEmpty(address) || !string.IsNullOrEmpty(displayName))
        return @"=HYPERLINK(""" + (!string.IsNullOrEmpty(address) ? @"mailto:" : string.Empty) + address + @"""" +
               (string.IsNullOrEmpty(displayName) ? ")" : @", """ + displayName.Replace(@"""", @"""""") + @""")");
      return "";
    }

    public EmailCell(ISheet sheet, string email, bool? isWritable = null, string displayName = null)
      : base(sheet, email, isWritable)
    {
      DisplayName = String.IsNullOrEmpty(displayName) ? null : displayName;
    }

    public string DisplayName { get; set; }

    public override byte GetCellType => (byte)_cellType;
    public override string Formula
    {
      get { return ToExcelEmail(Value, DisplayName); }
    }

    public override object GetExcelValue
    {
      get
      {
        return Formula;
      }
    }


    public override object GetDorriliaValue() => ToDorriliaValue(Formula);

    /// <summary>
    /// Also serves the converter table; text that is not a recognised email formula comes back
    /// unchanged.
    /// </summary>
    public static object ToDorriliaValue(object value)
    {
      if (!TryParseExcelFormulaToDorriliaValue(value?.ToString(), out var result))
        return value;
      return result;
    }
    #endregion

    #region cell methods & properties

    public string Format => _Format;

    #endregion
  }
}
