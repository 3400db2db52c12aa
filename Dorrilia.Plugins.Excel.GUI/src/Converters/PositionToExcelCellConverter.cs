/*
 * Turns a zero-based ImmutableVector into an A1-style cell address by adding 1 to X and to Y.
 * ColumnAddress turns a one-based column number into letters, and ColumnNumber turns letters back
 * into the number.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using Dorrilia.CoreLib.Maths2d;

namespace Dorrilia.Plugins.Excel.GUI.Converters
{
    public class PositionToExcelCellConverter : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// Returns itself, so XAML can use the converter inline as a markup extension without a
        /// resource entry.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                var vPos = (ImmutableVector) value;
                
                return $"{ColumnAddress(vPos.X + 1)}{vPos.Y + 1}";
            }

            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// One-based column. For example, 28 gives div 1 and mod 2, so "A"+"B" = "AB". For 52, mod
        /// is 0, so it becomes mod 26 with div 1, giving "AZ". Values up to 26 map straight to a
        /// letter by adding 64.
        /// </summary>
        public static string ColumnAddress(int col)
        {
            if (col <= 26)
            {
                return System.Convert.ToChar(col + 64).ToString();
            }
            var div = col / 26;
            var mod = col % 26;
            if (mod == 0)
            {
                mod = 26;
                div--;
            }

            return ColumnAddress(div) + ColumnAddress(mod);
        }

        /// <summary>
        /// Each character's code minus 64 is a base-26 digit, so only uppercase A to Z map to 1 to
        /// 26. For example, "AB" = 1*26 + 2 = 28.
        /// </summary>
        public static int ColumnNumber(string colAddress)
        {
            var i = 0;
            var sum = 0;

            var intColAddress = new int[colAddress.Length];
            for (var j = 0; j < colAddress.Length; j++)
            {
                intColAddress[j] = System.Convert.ToInt32(colAddress[j]) - 64;
            }

            var pow = 1;
            for (i = intColAddress.Length - 1; i >= 0; i--)
            {
                sum += intColAddress[i] * pow;
                pow *= 26;
            }
            return sum;
        }
    }
}
