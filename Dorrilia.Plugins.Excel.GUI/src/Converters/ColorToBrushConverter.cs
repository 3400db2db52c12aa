/*
 * Turns a System.Drawing.Color into a WPF SolidColorBrush with the same alpha, red, green and blue
 * channels, for binding. Converting back is not supported.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace Dorrilia.Plugins.Excel.GUI.Converters {
  [ExcludeFromCodeCoverage]
  public class ColorToBrushConverter :IValueConverter {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
      var color = value is System.Drawing.Color ? (System.Drawing.Color)value : new System.Drawing.Color();
      // Any value that is not a System.Drawing.Color, null included, gives an empty default brush.
      return value is System.Drawing.Color ? new SolidColorBrush(Color.FromArgb(color.A, color.R, color.G, color.B)) : new SolidColorBrush();
    }

    public object ConvertBack(object value, Type targetTypes, object parameter, CultureInfo culture) {
      throw new NotSupportedException();
    }

  }
}
