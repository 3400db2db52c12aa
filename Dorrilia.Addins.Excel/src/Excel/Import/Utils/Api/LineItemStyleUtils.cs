/*
 * Turns a style string into a LineItemStyle by treating null or empty as "None", removing all
 * whitespace and matching enum names case-insensitively.
 */
using System;
using System.Text.RegularExpressions;

namespace Dorrilia.Addins.Excel.Import.Utils.Api
{
    public static class LineItemStyleUtils 
    {
        public static LineItemStyle FromDorriliaStyle(string style)
        {
            var normalized = string.IsNullOrEmpty(style) ? "None" : style;
            return (LineItemStyle) Enum.Parse(typeof(LineItemStyle), Regex.Replace(normalized, @"\s+", ""), true);
        }
    }
}
