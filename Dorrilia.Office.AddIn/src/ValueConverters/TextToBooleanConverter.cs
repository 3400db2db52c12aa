namespace Dorrilia.Office.AddIn.ValueConverters
{
    using System;
    using System.Globalization;

    /// <summary>
    /// Custom converter class that takes a string and returns a string denoting a boolean depending of the string.
    /// </summary>
    public class TextToBooleanConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// Takes a string and convert it into a string that narrates a boolean.
        /// </summary>
        /// <param name="value">String</param>
        /// <param name="targetType">n/a</param>
        /// <param name="parameter">n/a</param>
        /// <param name="culture">n/a</param>
        /// <returns>A string 'True':'False'.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value that is exactly one newline counts as empty, as does a non-string value,
            // because "as" gives null for it.
            if (!string.IsNullOrEmpty(value as string) &&
                (value as string) != Environment.NewLine)
            {
                // This returns the text "True", not a bool, so the binding target must accept a
                // string.
                return "True";
            }

            return "False";
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        /// <param name="value">n/a</param>
        /// <param name="targetType">n/a</param>
        /// <param name="parameter">n/a</param>
        /// <param name="culture">n/a</param>
        /// <returns>n/a</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new InvalidOperationException("Not supported operation");
        }
    }
}
