/*
 * Reports a count as editable only when it is below 500: 499 gives true, 500 gives false.
 */
using System;
using System.Windows.Data;

namespace Dorrilia.Office.AddIn.UI.WPF.Converters
{
    class CountToEditableConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null or non-int value makes the cast throw.
            return (((int)value) < 500);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
