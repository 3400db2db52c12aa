using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

using Dorrilia.Office.AddIn.UI.WPF.Controls;
using Dorrilia.Office.AddIn.UI.WPF.ViewModels;

using CheckBox = System.Windows.Controls.CheckBox;
using Style = System.Windows.Style;

namespace Dorrilia.Office.AddIn.UI.WPF.Converters
{
    /// <summary>
    ///     Picks the active or inactive cell style from a boolean value.
    /// </summary>
    public class CellActiveCellStyleConverter : IValueConverter
    {
        public Style ActiveStyle { get; set; }

        public Style InactiveStyle { get; set; }

        /// <summary>
        /// Only the backward direction is implemented; forward conversion throws.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value gives the inactive style. Otherwise true maps to the active style and
            // false to the inactive one.
            if (value == null)
            {
                return InactiveStyle;
            }
            // Throws if the value is neither null nor a bool.
            return (bool)value ? ActiveStyle : InactiveStyle;
        }
    }
}
