/*
 * Reads and writes custom properties on an Excel worksheet by name; the setter updates a property
 * with a matching name in place and adds a new property only when none matches.
 */
using Microsoft.Office.Interop.Excel;

namespace Dorrilia.Addins.Excel.Import.Utils.Grid.Sheet.Properties
{
    public static class SheetProperties
    {
        public static void SetCustomProperty(Worksheet sheet, string name, string value)
        {
            // An empty value is stored as a single space instead.
            value = value == string.Empty ? " " : value;

            var cp = sheet.CustomProperties;

            foreach (var property in cp)
            {
                var customProperty = (CustomProperty)property;

                if (customProperty.Name != name) continue;

                customProperty.Value = value;

                return;
            }

            cp.Add(name, value);
        }

        public static string GetCustomProperty(Worksheet sheet, string name)
        {
            // Returns null for a null sheet or name, or when no property has exactly this name;
            // otherwise returns the stored Value through ToString.
            if (sheet == null || name == null) return null;

            foreach (var customProperty in sheet.CustomProperties)
                if (customProperty is CustomProperty currentProperty && currentProperty.Name.Equals(name))
                    return currentProperty.Value.ToString();

            return null;
        }
    }
}
