/*
 * Turns a link or e-mail cell value of the form "[title]target" into an Excel HYPERLINK formula.
 * The title and target are URL-unescaped, doubled brackets in the title collapse to single ones,
 * and an empty title falls back to the target.
 */
using System;
using System.Text.RegularExpressions;
using Quatavio.Service.Client.BModel;

namespace Dorrilia.Addins.Excel.Import.Utils.Grid.Format
{
    public class DorriliaFormatToExcelFormula
    {
        private static string MAILTO_PREFIX = "mailto:";

        public static string GetUrlOrMailValue(string cellValue, TextType textType)
        {
            string linkRef = "";
            string title = "";
           
            var isMailFormat = textType.Equals(TextType.Email);

            // split the string on '[' and ']'
            var containsText = cellValue.IndexOf('[') == 0 ;
            var lastBracket = cellValue.LastIndexOf(']');
            title = containsText ? cellValue.Substring(1, lastBracket - 1) : "";
            title = Uri.UnescapeDataString(title);
            Regex reOpen = new Regex(@"\[{2}");
            Regex reClose = new Regex(@"\]{2}");
            title = reOpen.Replace(title, "[");
            title = reClose.Replace(title, "]");
            
            
            // Now the url
            if (!isMailFormat)
            {
                linkRef = containsText ? cellValue.Substring(lastBracket + 1) : cellValue;
                linkRef = Uri.UnescapeDataString(linkRef);

                if (string.IsNullOrEmpty(title))
                {
                    title = linkRef;
                }
            }
            else
            {
                var mailtoPrefix = cellValue.IndexOf(MAILTO_PREFIX);
                // Only the text after "mailto:" is kept, so the prefix is not doubled when it is
                // added back below. With no "mailto:" in the value, the target is empty.
                linkRef = mailtoPrefix >= 0 ? Uri.UnescapeDataString(cellValue.Substring(mailtoPrefix + MAILTO_PREFIX.Length)) : string.Empty;
                linkRef = Uri.UnescapeDataString(linkRef);
                if (string.IsNullOrEmpty(title))
                {
                    title = linkRef;
                }
                linkRef = MAILTO_PREFIX + linkRef;
            }
            
      
            
            // Embedded quotes are doubled, as Excel string literals require, so a title such as
            // say "hi" cannot end the literal early.
            return "=HYPERLINK(\"" + EscapeFormulaString(linkRef) + "\", \"" + EscapeFormulaString(title) + "\")";
        }

        private static string EscapeFormulaString(string value)
        {
            return value == null ? string.Empty : value.Replace("\"", "\"\"");
        }
    }
}
