/*
 * Declares four attached properties for a combo box: two strings, SearchText and SelectedItemText,
 * and two ICommand slots for clearing each of them. Values live on whatever DependencyObject they
 * are set on, and all default to null. The two string properties carry a change callback that
 * writes the new value back through their own setter in string form.
 */
using System.Windows;
using System.Windows.Input;

namespace Dorrilia.Core.WPF.UI.Extenders
{
    public static class ComboBoxExtender
    {
        /// <summary>
        /// The callback re-sets the property to NewValue?.ToString(); for a string this is the same
        /// value, so WPF sees no change and the callback does not run again.
        /// </summary>
        public static readonly DependencyProperty SearchTextProperty =
            DependencyProperty.RegisterAttached("SearchText", typeof(string), typeof(ComboBoxExtender),
                new FrameworkPropertyMetadata((d, e) => { SetSearchText(d, e.NewValue?.ToString()); }));

        /// <summary>
        /// Returns null when nothing is set, because metadata built from only a callback leaves the
        /// default value null.
        /// </summary>
        public static string GetSearchText(DependencyObject obj)
        {
            return (string)obj.GetValue(SearchTextProperty);
        }

        public static void SetSearchText(DependencyObject obj, string value)
        {
            obj.SetValue(SearchTextProperty, value);
        }

        public static readonly DependencyProperty SelectedItemTextProperty =
            DependencyProperty.RegisterAttached("SelectedItemText", typeof(string), typeof(ComboBoxExtender),
                new FrameworkPropertyMetadata((d, e) => { SetSelectedItemText(d, e.NewValue?.ToString()); }));

        public static string GetSelectedItemText(DependencyObject obj)
        {
            return (string)obj.GetValue(SelectedItemTextProperty);
        }

        public static void SetSelectedItemText(DependencyObject obj, string value)
        {
            obj.SetValue(SelectedItemTextProperty, value);
        }

        /// <summary>
        /// Plain command holders with no change callback and a null default, so a reader must
        /// handle an unset command.
        /// </summary>
        public static readonly DependencyProperty ClearSearchTextCommandProperty =
            DependencyProperty.RegisterAttached("ClearSearchTextCommand", typeof(ICommand),
                typeof(ComboBoxExtender),
                new FrameworkPropertyMetadata(null));

        public static ICommand GetClearSearchTextCommand(DependencyObject obj)
        {
            return (ICommand)obj.GetValue(ClearSearchTextCommandProperty);
        }

        public static void SetClearSearchTextCommand(DependencyObject obj, ICommand value)
        {
            obj.SetValue(ClearSearchTextCommandProperty, value);
        }

        public static readonly DependencyProperty ClearSelectedItemCommandProperty =
            DependencyProperty.RegisterAttached("ClearSelectedItemCommand", typeof(ICommand),
                typeof(ComboBoxExtender),
                new FrameworkPropertyMetadata(null));

        public static ICommand GetClearSelectedItemCommand(DependencyObject obj)
        {
            return (ICommand)obj.GetValue(ClearSelectedItemCommandProperty);
        }

        public static void SetClearSelectedItemCommand(DependencyObject obj, ICommand value)
        {
            obj.SetValue(ClearSelectedItemCommandProperty, value);
        }
    }
}
