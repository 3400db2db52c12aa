/*
 * Builds a row header key for the .RESX lookup from a connection view model's five names, falling
 * back to Row_TBA.
 */
using System;
using System.Globalization;
using System.Windows.Data;

using Dorrilia.Office.AddIn.UI.WPF.ViewModels;

using ConnectionViewModel =
    Dorrilia.Office.AddIn.UI.WPF.ViewModels.ConnectionViewModel;

namespace Dorrilia.Office.AddIn.UI.WPF.Converters
{
    /// <summary>
    ///     Converter to supply a row header name to Resource .RESX feature.
    /// </summary>
    public class DGRowConnectionItemToTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // A value of another type makes this cast throw, and the catch returns Row_TBA
                // just as for null.
                var connViewModel = (ConnectionViewModel)value;
                if (connViewModel == null)
                {
                    return "Row_TBA";
                }

                // Names Sales, C1, M1, Mod and V give "Row:Sales_C1_M1_Mod_V"; the outer Format
                // parses that text as a format string, so a brace in a name throws and yields
                // Row_TBA.
                return string.Format(
                    string.Format(
                        "Row:{0}_{1}_{2}_{3}_{4}",
                        connViewModel.ConnectionName,
                        connViewModel.CustomerName,
                        connViewModel.ModelName,
                        connViewModel.ModuleName,
                        connViewModel.ViewName));
            }
            catch (Exception)
            {
                return "Row_TBA";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
