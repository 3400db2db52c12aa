using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Dorrilia.Plugins.Excel.GUI.Converters
{
    /// <summary>
    /// Evaluates the specified value against generated upper level to define tree item expansion state.
    /// </summary>
    public class ExpandTreeItemConverter : IValueConverter
    {
        #region IValueConverter

        /// <summary>
        /// Evaluates the specified level against 'converter parameter'.
        /// </summary>
        /// <returns>True if value < parameter or parameter is not a number; otherwise false.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Value must be a boxed int. Parameter must be a string or null, since other types
            // throw at the cast. With parameter "2", levels 0 and 1 expand and deeper levels stay
            // collapsed.
            var level = (int)value;
            if (!int.TryParse((string)parameter, out var expandLevel))
            {
                return true;
            }

            return level < expandLevel;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        #endregion
    }
}
