/*
 * Builds worksheet names that fit Excel's limits and do not clash with existing names: forbidden
 * characters become dots, long names are cut from the front behind an ellipsis, and a numbered
 * suffix is added until the name is unique, ignoring case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Dorrilia.Spreadsheet.Excel.Extensions;
using Dorrilia.Spreadsheet.Sheet;

namespace Dorrilia.Spreadsheet.Excel.Extensions
{
    public static class ExcelHelper
    {
        public static int MaxSheetNameLength = 31;

        public static string GetValidSheetName(IEnumerable<string> existingNames, string suggestedName)
        {
            if (existingNames == null) throw new ArgumentNullException(nameof(existingNames));
            if (string.IsNullOrEmpty(suggestedName)) throw new ArgumentNullException(nameof(suggestedName));

            // Replaces each of \ / ? * [ ] : with a dot.
            suggestedName = Regex.Replace(suggestedName,@"[\\\/\?\*\[\]\:]", ".");

            string sheetName = suggestedName;
            // At most one candidate more than the number of existing names is tried, and if all of
            // them clash the last one tried is returned. Example: existing {"Data", "Data (2)"}
            // and suggestion "Data" try "Data", then "Data (2)", then return "Data (3)".
            for (int i = 0; i < existingNames.Count() + 1; ++i)
            {
                sheetName = (i == 0) ? suggestedName : string.Format("{0} ({1})", suggestedName, i + 1);
                sheetName = PrependFrontElipsis(sheetName, MaxSheetNameLength);

                bool valid = true;
                foreach (string name in existingNames)
                {
                    if (string.Compare(name, sheetName, true) == 0)
                    {
                        valid = false;
                        break;
                    }
                }
                if (valid) break;
            }
            return sheetName;
        }

        public static string GetValidSheetName(IEnumerable<ISheet> existingSheets, string suggestedName)
        {
            return GetValidSheetName(existingSheets.Select(x => x.Name), suggestedName);
        }

        public static string PrependFrontElipsis(string toElipsis, int maxLength)
        {
            // Example: a 40-character name with maxLength 31 becomes "..." plus its last 28
            // characters, 31 characters in all.
            if(toElipsis.Length > maxLength)
                return "..." + toElipsis.Substring(toElipsis.Length - maxLength + "...".Length);
            else
                return toElipsis;
        }
    }
}
