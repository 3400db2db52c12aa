/*
 * Binding converters for the Excel add-in UI. ModuleWarningConverter and
 * CheckDimensionSizesConverter run the same ordered checks on a dimension array, a member-count
 * limit and a total: the first returns a message to show, and the second returns whether the
 * selection passes. RandomColorConverter ignores its input and returns a random pale brush.
 * ProgressStateToStepConverter turns a refresh progress state into a step number from 1 to 5,
 * written into the format string passed as the converter parameter.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Dorrilia.Plugins.Data.Models;

namespace Dorrilia.Plugins.Excel.GUI.Converters
{
    [ExcludeFromCodeCoverage]
    public class ModuleWarningConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Any exception is swallowed and returns an empty string, so no warning is shown. This
            // covers fewer than four values, which gives an index error, and a cast failure.
            try
            {
                // A null or unset value in any slot, including the name in slot 3, returns "Error"
                // before any cast runs.
                if (values.Any(v => v == null || v == DependencyProperty.UnsetValue))
                    return "Error";
                
                // These are exact unbox casts. Slot 1 must hold a boxed int and slot 2 a boxed
                // long, so a boxed int in slot 2 throws and ends in the catch.
                var modelDims = (DimensionInfo[]) values[0];
                var maxValue = (int) values[1];
                var tot = (long) values[2];
                var name = (values[3] as string);

                // The total is checked first, so a total of zero or less gives the no-members
                // message whatever the dimensions hold.
                if (tot <= 0)
                {
                    return string.Format(UIStrings.MessageDlg_ModuleAccessNoDimensionMembers, name);
                }

                if (modelDims == null)
                {
                    return string.Empty;
                }

                if (modelDims.Count() < 1)
                {
                    return UIStrings.MessageDlg_ModuleAccess_NotEnoughDimensions;
                }

                // The over-limit check runs before the empty check. With maxValue 1000 and member
                // counts 500, 1200 and 0, the limit message wins.
                var overlimit = modelDims?.Where(x => x.MemberCount > maxValue);
                if (overlimit != null && overlimit.Any())
                {
                    return string.Format(UIStrings.MessageDlg_ModuleAccessMultipleDimensionMembersLimitExceeded, maxValue);
                }
                
                var empty = modelDims?.Where(x => x.MemberCount <= 0);
                if (empty != null && empty.Any())
                {
                    return string.Format(UIStrings.MessageDlg_ModuleAccessNoDimensionMembers, name);
                }

                // An empty string means every check passed and there is nothing to warn about.
                return string.Empty;
            }
            catch 
            {
                return string.Empty;
            }

        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    [ExcludeFromCodeCoverage]
    public class CheckDimensionSizesConverter : IMultiValueConverter
    {
        /// <summary>
        /// Runs the same checks in the same order as ModuleWarningConverter and returns true when
        /// the selection is valid. There is no null, unset or exception guard, so a bad value or
        /// cast throws out of the converter.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var modelDims = (DimensionInfo[]) values[0];
            var maxValue = (int) values[1];
            var tot = (long) values[2];

            if (tot <= 0)
            {
                return false;
            }

            // Here a null dimension array counts as valid.
            if (modelDims == null)
            {
                return true;
            }

            if (modelDims.Count() < 1)
            {
                return false;
            }


            var overlimit = modelDims?.Where(x => x.MemberCount > maxValue);
            if (overlimit != null && overlimit.Any())
            {
                return false;
            }
            
            var empty = modelDims?.Where(x => x.MemberCount <= 0);
            if (empty != null && empty.Any())
            {
                return false;
            }
                       

            return true;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    [ExcludeFromCodeCoverage]
    public class RandomColorConverter : IValueConverter
    {
        /// <summary>
        /// A single Random is shared by every instance of this converter.
        /// </summary>
        static Random ran = new Random();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Next(127) returns 0 to 126, so each channel falls between 128 and 254. The colour is
            // therefore always light, and each call gives a new one.
            byte r = (byte)(128 + ran.Next(127));
            byte g = (byte)(128 + ran.Next(127));
            byte b = (byte)(128 + ran.Next(127));
            return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(r, g, b));
        }

        public object ConvertBack(object value, Type targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    [ExcludeFromCodeCoverage]
    public class ProgressStateToStepConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // An unset value, or a value that is not an enum, returns an empty string.
            if (value == DependencyProperty.UnsetValue || !(value is Enum))
                return string.Empty;

            // The parameter is a composite format. For example, "Step {0}" with OpenAppComplete
            // gives "Step 3".
            var format = parameter as string;

            try
            {
                // An enum of another type fails this cast, and a null format makes string.Format
                // throw. Both end in the catch and return "converter error".
                switch ((Business.RefreshProgressState) value)
                {
                    case Business.RefreshProgressState.Attemping:
                        return string.Format(format, 1);
                    case Business.RefreshProgressState.AttemptingSuccessful:
                        return string.Format(format, 2);
                    case Business.RefreshProgressState.OpenAppComplete:
                        return string.Format(format, 3);
                    case Business.RefreshProgressState.RefreshComplete:
                        return string.Format(format, 4);
                    // Success and error both count as the final step, 5.
                    case Business.RefreshProgressState.RefreshSuccessful:
                    case Business.RefreshProgressState.RefreshError:
                        return string.Format(format, 5);
                    default:
                        return string.Empty;
                }
            }
            catch
            {
                return "converter error";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
