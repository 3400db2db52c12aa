/*
 * Picks the active or inactive brush for a column header from three bound values: a
 * name-to-filter-flag dictionary, a column name and the column. Malformed input gives the inactive
 * brush; otherwise the header's dictionary entry decides.
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;
using System.Windows.Media;


using DataGridTextColumn = System.Windows.Controls.DataGridTextColumn;

namespace Dorrilia.Office.AddIn.UI.WPF.Converters
{
    /// <summary>
    ///     Checks if the column is one that has filters and if it does, checks is filters are currently applied
    /// </summary>
    public class ColumnFilterConverter : IMultiValueConverter
    {
        public Brush InactiveBrush { get; set; }

        public Brush ActiveBrush { get; set; }

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values == null)
            {
                return InactiveBrush;
            }
            
            if (values.Length != 3)
            {
                return InactiveBrush;
            }

            // Wrong value types make these casts throw, and a header missing from the dictionary
            // makes the lookups below throw.
            var filterDictionary = (Dictionary<string, bool>)values[0];
            var value = (string)values[1];
            var column = (DataGridTextColumn)values[2];
            
            if (string.IsNullOrEmpty(value) || column == null)
            {
                return InactiveBrush;
            }

            var columnName = column.Header.ToString();
            // Both branches read the header's entry, as in the second the value equals the header;
            // header "Region" mapped to true gives ActiveBrush.
            if (!value.Equals(columnName))
            {
                if (!filterDictionary[columnName])
                {
                    return InactiveBrush;
                }

                return ActiveBrush;
            }

            if (!filterDictionary[value])
            {
                return InactiveBrush;
            }

            return ActiveBrush;
        }

        public object[] ConvertBack(
            object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
