/*
 * Checks a cell format against the service's fixed date format string, parses date text using
 * British English rules, and reads the current culture's short date pattern.
 */
using System;
using System.Globalization;

namespace Dorrilia.Addins.Excel.Import.Utils.Grid.Format
{
    public class DateTimeFormatHelper
    {
        private static readonly CultureInfo EnglishCultureinfo = new CultureInfo("en-GB");
        public static readonly string DorriliaDateFormat = "YYYY-MM-DD";
      

        public static bool isDorriliaDateFormat(string cellFormat)
        {
            // The comparison is ordinal and case-sensitive, so "yyyy-mm-dd" does not match.
            return cellFormat.Equals(DateTimeFormatHelper.DorriliaDateFormat);
        }


        public static DateTime ParseDorriliaDate(string date)
        {
            // Day-first parsing applies whatever the user's culture is, so "03/04" reads as day 3
            // of month 4.
            return DateTime.Parse(date,EnglishCultureinfo);
        }

        public static string GetFormattedDateString()
        {
            var dimanager = CultureInfo.CurrentCulture.DateTimeFormat;
            return string.Format("{0}", dimanager.ShortDatePattern);
        }
        
         
    }
}
