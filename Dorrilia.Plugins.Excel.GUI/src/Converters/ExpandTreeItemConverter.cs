/*
 * Decides whether a tree item is expanded by comparing its integer expansion level with a level
 * passed as a string converter parameter. ConvertBack returns the value unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Dorrilia.Plugins.Excel.GUI.Converters
{
    public class ExpandTreeItemConverter : IValueConverter
    {
        public object Convert(
            object value,
            Type targetType,
            object parameter,
            CultureInfo culture)
        {
            var expansionLevel = (int)value;
            // A null or non-numeric parameter means always expanded. With parameter "2", levels 0
            // and 1 give true and level 2 gives false. The value must be a boxed int and the
            // parameter a string or null, or the casts throw.
            if (!int.TryParse((string)parameter, out var controlLevel))
            {
                return true;
            }

            return expansionLevel < controlLevel;
        }

        public object ConvertBack(
            object value,
            Type targetType,
            object parameter,
            CultureInfo culture)
        {
            return value;
        }
    }
}
