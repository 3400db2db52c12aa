/*
 * Upper-cases bound strings with the binding's culture and passes any other value, null included,
 * through unchanged.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Dorrilia.Office.AddIn.UI.WPF.Converters
{
    public class UpperCaseConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value as string)?.ToUpper(culture) ?? value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // UnsetValue tells the binding no value was produced, leaving the source unchanged.
            return DependencyProperty.UnsetValue;
        }
    }
}
