using System.Windows;

namespace Dorrilia.Plugins.Excel.GUI.Settings
{
    internal static class ApplicationSettingsHelpers
    {
        /// <summary>
        /// Falls back to defaultValue when the text does not parse, and to 0 when defaultValue is
        /// null. Parsing uses the current culture.
        /// </summary>
        internal static double ToDouble(this string myString, double? defaultValue = 0)
        {
            if (double.TryParse(myString, out var result))
            {
                return result;
            }

            return defaultValue ?? 0;
        }
    }
}
