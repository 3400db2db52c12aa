using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

using Dorrilia.Office.ClientLibrary.Data;


namespace Dorrilia.Office.AddIn.UI.WPF.Converters
{
    /// <summary>
    ///     The idea of this class is to take a DimensionId object and return its label.
    ///     This is required when displaying dimension id's on a selected view in the UI.
    /// </summary>
    public class DimensionIdConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Returns the label of the first id whose Parent matches the parameter's text. It
            // returns an empty string when there is no list, no parameter or no match.
            var ids = value as IEnumerable<DimensionId>;

            if (ids != null && parameter != null)
            {
                var dimId = ids.FirstOrDefault(s => s.Parent == parameter.ToString());
                if (dimId != null)
                {
                    return dimId.Label;
                }
            }

            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }
}
