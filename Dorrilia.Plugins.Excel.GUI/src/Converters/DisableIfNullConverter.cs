/*
 * Turns a bound value into an enabled flag: true for any non-null value and false for null, so the
 * bound element stays disabled until the value exists. ConvertBack throws, so the binding works
 * one way only.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows.Data;

namespace Dorrilia.Plugins.Excel.GUI.Converters
{
    [ExcludeFromCodeCoverage]
    public class DisableIfNullConverter : IValueConverter
    {
        public object Convert(
            object value,
            Type targetType,
            object parameter,
            CultureInfo culture)
        {
            return value != null;
        }

        public object ConvertBack(
            object value,
            Type targetType,
            object parameter,
            CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
