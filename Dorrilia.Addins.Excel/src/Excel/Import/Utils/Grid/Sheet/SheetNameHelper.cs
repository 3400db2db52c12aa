/*
 * Finds a worksheet name, based on a connection name, that no sheet in the given collection
 * already uses, comparing names case-insensitively under the current culture. It tries the bare
 * name first, then "name (1)", "name (2)" and so on. Before checking, any candidate of 31 or more
 * characters is shortened from the front.
 */
using log4net;
using Microsoft.Office.Interop.Excel;
using Dorrilia.Addins.Excel.States;
using System;
using System.Reflection;

namespace Dorrilia.Addins.Excel.Import.Utils.Grid.Sheet
{
    public static class SheetNameHelper
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static string GetSingleConnectionSheetName(string connectionName, Sheets worksheets)
        {
            int i = 0;
            string sheetName;
            bool isUnique;
            while (true)
            {
                sheetName = i == 0 ? connectionName : $"{connectionName} ({i})";
                if (sheetName.Length >= 31)
                {
                    // Keeping the last 28 characters preserves the " (i)" suffix. A 35-character
                    // candidate becomes "..." plus its last 28 characters (31 in total), so
                    // successive counters still produce different names.
                    sheetName = $"...{sheetName.Substring(sheetName.Length - 28)}";
                }

                isUnique = true;
                foreach (Worksheet worksheet in worksheets)
                {
                    if (string.Equals(worksheet.Name, sheetName, StringComparison.CurrentCultureIgnoreCase))
                    {
                        isUnique = false;
                        break;
                    }
                }

                if (isUnique)
                {
                    break;
                }

                // The loop only ends once a candidate matches no existing sheet name, so each pass
                // rescans every worksheet.
                i++;
            }
            
            return sheetName;
        }
    }
}
