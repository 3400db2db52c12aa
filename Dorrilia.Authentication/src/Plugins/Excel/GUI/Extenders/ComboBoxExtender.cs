/*
 * Attached bool property CanGrow, defaulting to true, whose changes trigger a new measure and
 * arrange pass on the element.
 */
using System.Windows;
using FrameworkPropertyMetadata = System.Windows.FrameworkPropertyMetadata;

namespace Dorrilia.Plugins.Excel.GUI.Extenders
{
    public static class ComboBoxExtender
    {
        public static readonly DependencyProperty CanGrowProperty =
            DependencyProperty.RegisterAttached("CanGrow", typeof(bool), typeof(ComboBoxExtender),
                new FrameworkPropertyMetadata(
                    true,
                    FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange));

        public static bool GetCanGrow(DependencyObject obj)
        {
            return (bool)obj.GetValue(CanGrowProperty);
        }

        /// <summary>
        /// Takes a string: only text that bool.TryParse reads as true stores true, while "False",
        /// empty or unparsable text stores false.
        /// </summary>
        public static void SetCanGrow(DependencyObject obj, string value)
        {
            obj.SetValue(CanGrowProperty, bool.TryParse(value, out var canGrow) && canGrow);
        }
    }
}
