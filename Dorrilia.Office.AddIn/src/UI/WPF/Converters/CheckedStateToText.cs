/*
 * Turns a boolean into the localised Select All or Deselect All label and turns label text back
 * into a boolean.
 */
using System;
using System.Globalization;
using System.Windows.Data;

using Dorrilia.Office.Resources;

namespace Dorrilia.Office.AddIn.UI.WPF.Converters
{
    /// <summary>
    ///     Converter for checked state to relevant text.
    /// </summary>
    public class CheckedStateToText : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The unchecked cast throws on null or a non-boolean value.
            return (bool)value == false
                ? LocalisedResource.SelectAll
                : LocalisedResource.DeselectAll;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything but the Deselect All text, null included, gives true.
            var str = value as string;
            if (LocalisedResource.DeselectAll == str)
            {
                return false;
            }
            return true;
        }
    }
}
