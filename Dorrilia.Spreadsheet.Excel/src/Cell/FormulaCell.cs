/*
 * Holds a raw Excel formula as a cell value. Also supplies the bracket helpers that the email and
 * link cells use to move display names between the service's "[name]" form and plain text.
 * TryParse accepts any string starting with = unless the format is "@", Excel's text format.
 */
using System; 
using Dorrilia.Spreadsheet.Cell;
using Dorrilia.Spreadsheet.Sheet;

namespace Dorrilia.Spreadsheet.Excel.Cell
{
  public class FormulaCell : ValueCellBase<string>, IFormulaCell
  {
    protected const string _Format = "General";
    private const CellType _cellType = CellType.Formula;

    #region behavior

    public static bool TryParse(ISheet sheet, object value, string format, bool? isWritable, out FormulaCell cell)
    {
      if (sheet == null) throw new ArgumentNullException("sheet");

      cell = null;
      if (value == null || format == null || !(value is string)) return false;
      // Checking for "@" keeps text-formatted content that merely starts with = from becoming a
      // formula.
      if (format != "@" && ((string)value).StartsWith("="))
      {
        cell = new FormulaCell(sheet, (string)value, isWritable);
        return true;
      }
      return false;
    }

    internal static string TrimDoubleBrackets(string emailOrLinkDisplayText)
    {
      // Reverses EscapeSquareBrackets, so "a [[b]]" becomes "a [b]"; null passes through.
      return emailOrLinkDisplayText?.Replace("[[", "[").Replace("]]", "]");
    }

    internal static string EscapeSquareBrackets(string displayText)
    {
      // Each bracket is doubled so a name cannot close the surrounding "[name]" early; for
      // example, "x]y" becomes "x]]y".
      if (displayText.Contains("["))
      {
        displayText = displayText.Replace("[", "[[");
      }
      if (displayText.Contains("]"))
      {
        displayText = displayText.Replace("]", "]]");
      }
      return displayText;
    }

    protected internal static string TrimEdgeBrackets(string emailOrLinkDisplayText)
    {
      if (emailOrLinkDisplayText == null)
      {
        return null;
      }

      // Strips a bracket from each end only when both are present: "[a]" gives "a", while "[a" is
      // returned as is.
      if (emailOrLinkDisplayText.StartsWith("[") && emailOrLinkDisplayText.EndsWith("]"))
      {
        return emailOrLinkDisplayText.Substring(1, emailOrLinkDisplayText.Length - 2);
      }

      return emailOrLinkDisplayText;
    }

    public FormulaCell(ISheet sheet, string formula, bool? isWritable = null)
      : base(sheet, formula, isWritable)
    {
      // The leading = is enforced here too, so null, empty or other text throws ArgumentException
      // even when called directly.
      if (!string.IsNullOrEmpty(formula) && formula.StartsWith("="))
        Formula = formula;
      else
        throw new ArgumentException("formula must start with an '='");
    }

    #endregion

    #region cell methods & properties

    public string Format => _Format;

    public override byte GetCellType => (byte)_cellType;

    /// <summary>
    /// A formula is not a value the server takes (the converter has no Formula entry either).
    /// </summary>
    public override object GetDorriliaValue() => throw new NotSupportedException("A formula cell has no value for the server");
    #endregion
  }
}
