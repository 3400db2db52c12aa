using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Dorrilia.Office.AddIn.UI.WPF.Converters
{
    /// <summary>
    ///     Determines the visibility of a page selection.  Only one page, i.e. the last one, shows a 
    ///     submit button.
    /// </summary>
    public class SelectPagesToVisibilityConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null)
            {
                return Visibility.Collapsed;
            }

            // Expects two boxed ints, the current page and the last page. A shorter array or other
            // types throw.
            var currentPage = (int)values[0];
            var maxPage = (int)values[1];

            // Only the last page is visible. For example, page 3 of 3 is visible and page 2 of 3
            // is collapsed.
            return currentPage == maxPage ? Visibility.Visible : Visibility.Collapsed;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
