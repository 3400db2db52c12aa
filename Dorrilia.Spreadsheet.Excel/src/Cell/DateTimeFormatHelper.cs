/*
 * Splits period strings and reformats month values between the service form and the Excel form.
 * Year and period parts are cut by fixed position: the service form starts with a four-character
 * year, and the Excel form ends with one. Month values are read and written in the en-GB culture
 * as a short month name and a two-digit year ("MMM yy"), and are returned to the service as
 * "yyyy-MM".
 */
using System;
using System.Globalization;

namespace Dorrilia.Spreadsheet.Excel.Cell
{
  public class DateTimeFormatHelper
  {
    public static readonly CultureInfo EnglishCultureInfo = new CultureInfo("en-GB");
    public static readonly string DorriliaDateFormat = "YYYY-MM-DD";

    private static DateTime ParseDorriliaDate(string date)
    {
      if (date == null) throw new ArgumentNullException("date");

      return DateTime.Parse(date, EnglishCultureInfo);
    }

    /// <summary>
    /// Returns the first four characters, so a 6-character input loses its last two.
    /// </summary>
    public static string GetYearPartFromQUATAVIODateTimeString(string period)
    {
      if (period == null) throw new ArgumentNullException("period");
      if (period.Length < 4) throw new ArgumentException("period should be at least 4 characters long");
      return period.Substring(0, 4);
    }

    /// <summary>
    /// Returns the last four characters, where the Excel period form keeps its year.
    /// </summary>
    public static string GetYearPartFromExcelPeriodString(string period)
    {
      if (period == null) throw new ArgumentNullException("period");
      if (period.Length < 4) throw new ArgumentException("period should be at least 4 characters long");
      return period.Substring(period.Length - 4);
    }
    /// <summary>
    /// Returns everything after the first four characters; a 6-character input gives its last two.
    /// </summary>
    public static string GetPeriodPartFromQUATAVIODateTimeString(string period)
    {
      if (period == null) throw new ArgumentNullException("period");
      if (period.Length < 6) throw new ArgumentException("period should be at least 6 characters long");
      return period.Substring(4);
    }
    /// <summary>
    /// Requires at least six characters but returns only the first two.
    /// </summary>
    public static string GetPeriodPartFromExcelPeriodString(string period)
    {
      if (period == null) throw new ArgumentNullException("period");
      if (period.Length < 6) throw new ArgumentException("period should be at least 6 characters long");
      return period.Substring(0, 2);
    }


    private static string GetMonthInDorriliaFormatFromDate(DateTime dateTime)
    {
      return dateTime.ToString("MMM yy", EnglishCultureInfo);
    }

    public static string GetMonthInQUATAVIOFormatFromPeriod(string monthPeriod)
    {
      // Tries the exact en-GB "MMM yy" form first, then any en-GB date text. Input that fails
      // both, including null, yields an empty string instead of throwing.
      if (DateTime.TryParseExact(monthPeriod, "MMM yy", EnglishCultureInfo, DateTimeStyles.None, out var date)
          || DateTime.TryParse(monthPeriod, EnglishCultureInfo, DateTimeStyles.None, out date))
      {
        return date.ToString("yyyy-MM");
      }
      return string.Empty;
    }

    public static string GetMonthYearFromQUATAVIODateTimeString(string date)
    {
      if (date == null) throw new ArgumentNullException("date");

      // DateTime.Parse throws FormatException on text that en-GB rules cannot read, so unlike the
      // method above this one fails loudly.
      return GetMonthInDorriliaFormatFromDate(ParseDorriliaDate(date));
    }
  }
}
