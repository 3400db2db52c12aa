/*
 * WPF value converter that ignores its input and returns a new brush of a random light colour on
 * every conversion; converting back is not supported.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace Dorrilia.Plugins.Excel.GUI.Converters
{
    [ExcludeFromCodeCoverage]
    public class RandomColorConverter : IValueConverter
    {
        static readonly Random ran = new Random();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Next(127) yields 0 to 126, so each channel falls between 128 and 254; a draw of 40,
            // for example, gives 168.
            var red = (byte)(128.0 + (ran.Next(127)));
            var green = (byte)(128.0 + (ran.Next(127)));
            var blue = (byte)(128.0 + (ran.Next(127)));
            return new SolidColorBrush(Color.FromRgb(red, green, blue));
        }
        
        public object ConvertBack(object value, Type targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
