/*
 * WPF multi-value converter that takes an item list and a filter string and returns the items
 * whose Name contains the filter. The match is ordinal and case-sensitive.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Dorrilia.Addins.Excel.Classes
{
    public class TextFilterToVisibleConverter : IMultiValueConverter
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Returns null while either binding has no value yet.
            if (values[0] == DependencyProperty.UnsetValue || values[1] == DependencyProperty.UnsetValue)
            { return null; }

            try
            {
                List<PivotObjectItem> items = values[0] as List<PivotObjectItem>;
                string filter = values[1] as string;

                if (items == null || !items.Any()) { return null; }

                // An exact empty string returns the same list instance. A null filter makes
                // Contains throw, which the catch logs before returning null.
                if (filter == string.Empty) { return items; }

                return items.Where(x => x.Name.Contains(filter)).ToList();
            }
            catch (Exception ex)
            {
                log.Error($"TextFilterToVisibleConverter exception: {ex.Message}");
                return null;
            }
            
        }

        /// <summary>
        /// One-way only; no value is converted back.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
