using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Dorrilia.CoreLib;
using Dorrilia.Spreadsheet.Cell;
using Dorrilia.Spreadsheet.Sheet;
using Newtonsoft.Json;
using Dorrilia.Spreadsheet.Excel.Cell.PeriodCells;

namespace Dorrilia.Spreadsheet.Excel.Cell
{
  /// <summary>
  /// Value holds the Excel serial number of days, not a DateTime; conversion happens only when the
  /// Excel or service value is read.
  /// </summary>
  public class DateTimeCell : ValueCellBase<double?>, IFormattedCell
  {
    private const CellType _cellType = CellType.DateTime;

    #region the format enum & conversion settings

    /// <summary>
    /// Given an Excel cell's natural format contain a 'serial-number' indicating
    ///   the number of days since an epoch (See BeginningOfTime, below)
    ///   Since the epoch is arbitrary, and application of formatting, etc.
    ///   whether or not a numeric value is a date-serial or simple number can be ambiguous
    ///   At any rate, .Net happily supports date formats, so we'll borrow the class
    ///   to parse the formats out of the string we get from the COM
    ///   Using the CultureInfo.DateTimeFormat to enumerate the different 'date' formats
    /// </summary>
    public enum CultureFormat
    {
      LongTimePattern,
      MonthDayPattern,
      ShortDatePattern,
      ShortTimePattern,
      YearMonthPattern,
      LongDatePattern,
      FullDateTimePattern,
    }

    /// <summary>
    /// Given a CultureFormat description of a format, return the object
    /// and the 'format string' returned by Excel
    /// </summary>
    private static readonly IEnumerable<Tuple<CultureFormat, string>> FormatMapping =
      (from CultureFormat cultureFormat
       in Enum.GetValues(typeof(CultureFormat)).Cast<CultureFormat>()
       let property = typeof(DateTimeFormatInfo).GetProperty(cultureFormat.ToStringValue())
       select Tuple.Create(cultureFormat, (string)property.GetValue(CultureInfo.CurrentCulture.DateTimeFormat))
      ).ToArray();

    #endregion

    #region behavior

    internal static readonly DateTime BeginningOfTime = new DateTime(1900, 1, 1);
    /// <summary>
    /// Accepts a format with at most one leading character other than a parenthesis, an optional
    /// bracketed section such as a locale tag, then at least one of h, m, s, d or y.
    /// </summary>
    static readonly Regex ExcelFormatRegex =
      new Regex(
        @"^[^(\)]?(\[.+\])?[hmsdy]+.*$",
        RegexOptions.IgnoreCase | RegexOptions.Compiled);

    public static bool TryParse(ISheet sheet, object value, string format, bool? isWritable, out DateTimeCell cell)
    {
      if (sheet == null) throw new ArgumentNullException("sheet");

      cell = null;
      if (format == null) return false;
      // Text and empty cells count as dates only under the culture's short date pattern; text must
      // then be exactly yyyy-MM-dd, e.g. "2024-03-05".
      if (value is string || value == null)
      {
        if (format != CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern) return false;
        if (value == null)
        {
          cell = new DateTimeCell(sheet, null, format, isWritable);
          return true;
        }

        DateTime date;
        if (!DateTime.TryParseExact(((string)value),
            "yyyy-MM-dd",
            CultureInfo.CurrentCulture,
            DateTimeStyles.None,
            out date))
        {
          return false;
        }

        cell = new DateTimeCell(
          sheet,
          ToExcelDate(date),
          format,
          isWritable);
        return true;
      }

      if (value is double)
      {
        // A number is a date only when its format equals one of the current culture's patterns;
        // SingleOrDefault throws if two patterns share the same string.
        if (FormatMapping.SingleOrDefault(x => x.Item2 == format) == null) return false;

        cell = new DateTimeCell(sheet, (double)value, format, isWritable);

        return true;
      }

      // DateTime values are accepted whatever the format, including a format that no pattern
      // matches.
      if (value is DateTime)
      {
        cell = new DateTimeCell(sheet,
                                ToExcelDate((DateTime)value),
                                format, isWritable);

        return true;
      }

      return false;
    }

    public static bool TryParseExcel(ISheet sheet, object value, string formula, string format, bool? isWritable, out DateTimeCell cell)
    {
      if (sheet == null) throw new ArgumentNullException("sheet");

      cell = null;
      
      if (format == null) return false;

      // Unlike TryParse, numbers are judged by the Excel format shape rather than by culture
      // patterns.
      if (value is double)
      {
        if (!ExcelFormatRegex.IsMatch(format)) return false;

        cell = new DateTimeCell(sheet, (double?)value, formula, format, isWritable);
        return true;
      }

      if (value is DateTime)
      {
        cell = new DateTimeCell(sheet, ToExcelDate((DateTime?)value),
                                formula, format, isWritable);
        return true;
      }

      return false;
    }

    /// <summary>
    /// Example: 1 March 1900 is 59 days after 1 January 1900, giving 61, which is Excel's serial
    /// for that day. Dates before 1 March 1900 come out one higher than Excel's serial.
    /// </summary>
    private static double? ToExcelDate(DateTime? epoch)
    {
      // Excel uses January 1, 1900 as its epoch, but erroneously uses a year of 1900
      // as a leap-year, so it offsets by 2 days
      if (!epoch.HasValue) return null;

      return (epoch.Value - BeginningOfTime).TotalDays + 2;
    }

    private static DateTime? FromExcelDate(double? excelValue)
    {
      // Excel uses a January 1, 1900 as it's epoch, but incorreclty treats 1900
      // as a leap-year, offsetting days by two
      if (!excelValue.HasValue) return null;

      // Inverse of ToExcelDate; serial 61 gives 1 March 1900. A serial with a fraction keeps its
      // time of day.
      return BeginningOfTime.AddDays(excelValue.Value - 2);
    }

    public DateTimeCell(ISheet sheet, double? value, CultureFormat format, bool? isWritable = null)
      : base(sheet, value, isWritable)
    {
      // Throws if the enum name is not present in FormatMapping, which holds every CultureFormat
      // value.
      _format = FormatMapping.Single(x => x.Item1 == format).Item2;
    }

    public DateTimeCell(ISheet sheet, double? value, CultureFormat format, string formula, bool? isWritable = null)
      : this(sheet, value, format, isWritable)
    {
      // Throws if formula is null; text not starting with '=' is ignored and Formula stays unset.
      if (formula.StartsWith("=")) Formula = formula;
    }

    private DateTimeCell(ISheet sheet, double? value, string format, bool? isWritable = null)
      : base(sheet, value, isWritable)
    {
      // Assigns Value again after the base constructor with the same value.
      Value = value;
      _format = format;
    }

    private DateTimeCell(ISheet sheet, double? value, string formula, string format, bool? isWritable = null)
      : this(sheet, value, format, isWritable)
    {
      if (!string.IsNullOrWhiteSpace(formula) && formula.StartsWith("=")) Formula = formula;
    }

    #endregion

    #region cell methods & properties

    string _format;
    public string Format => _format;

    public override byte GetCellType => (byte)_cellType;

    public override object GetExcelValue => FromExcelDate(Value);

    public override object GetDorriliaValue() => ToDorriliaValue(FromExcelDate(Value));

    public static object ToDorriliaValue(object value)
    {
      // Anything not a DateTime, including null, passes through unchanged.
      if(!(value is DateTime date)) return value;

      return date.ToString("yyyy-MM-dd");
    }

    #endregion
  }
}
