/*
 * A WPF binding converter that hides an element when the bound value is not a string with visible
 * characters.
 */
namespace Dorrilia.Office.AddIn.ValueConverters
{
    using System;
    using System.Globalization;
    using System.Windows;

    public class StringLengthVisibilityConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // null, non-string values, "" and whitespace-only strings all collapse the element.
            return string.IsNullOrWhiteSpace(value as string) ? Visibility.Collapsed : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
