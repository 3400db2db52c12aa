using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Dorrilia.Plugins.Excel.GUI.Converters
{
    /// <summary>
    /// Sets required margin to the button to align it to the right border regarding its visibility.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class ButtonMarginConverter : IMultiValueConverter
    {
        #region IMultiValueConverter

        /// <summary>
        /// Both values must be boxed doubles or the casts throw. For example, width 80 and maxWidth
        /// 120 give a right margin of 40.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var width = (double)values[0];
            var maxWidth = (double)values[1];

            return new Thickness(0, 0, maxWidth - width, 0);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
