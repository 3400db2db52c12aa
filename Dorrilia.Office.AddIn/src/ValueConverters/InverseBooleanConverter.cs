namespace Dorrilia.Office.AddIn.ValueConverters
{
    using System;
    using System.Windows;

    /// <summary>
    /// Custom inverse function [bool -> inverse(bool)].
    /// </summary>
    public class InverseBooleanConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// Converts from the boolean to its inverse for use in the xaml.
        /// </summary>
        /// <param name="value">item to convert.</param>
        /// <param name="targetType">the type to convert to.</param>
        /// <param name="parameter">parameter used in the conversion.</param>
        /// <param name="culture">current culture.</param>
        /// <returns>the inverse boolean value.</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value maps to false rather than true, so an unset binding reads as false
            // instead of being inverted; any other non-bool value throws on the cast.
            if (value == null)
            {
                return false;
            }
            else
            {
                // The value must be a boxed bool; this is the only path that actually inverts.
                return !(bool)value;
            }
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        /// <param name="value">item to convert.</param>
        /// <param name="targetType">the type to convert to.</param>
        /// <param name="parameter">parameter used in the conversion.</param>
        /// <param name="culture">current culture.</param>
        /// <returns>DependencyProperty.UnsetValue.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Returning UnsetValue makes a two-way binding skip writing back instead of throwing.
            return DependencyProperty.UnsetValue;
        }
    }
}
