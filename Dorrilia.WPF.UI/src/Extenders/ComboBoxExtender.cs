/*
 * Defines four attached properties: two strings, for the search text and the selected item's text,
 * and two commands for clearing them. The string properties have change callbacks that write the
 * new value back through their own setters. The command properties have no callback and only store
 * what a template or view binds to them.
 */
using System.Windows;
using System.Windows.Input;

namespace Dorrilia.WPF.UI.Extenders {
    public static class ComboBoxExtender {
        /// <summary>
        /// Typed string with no default value given, so an unset SearchText reads as null.
        /// </summary>
        public static readonly DependencyProperty SearchTextProperty = DependencyProperty.RegisterAttached(
                "SearchText",
                typeof(string),
                typeof(ComboBoxExtender),
                new FrameworkPropertyMetadata(SearchTextChanged)
            );

        public static readonly DependencyProperty SelectedItemTextProperty = DependencyProperty.RegisterAttached(
                "SelectedItemText",
                typeof(string),
                typeof(ComboBoxExtender),
                new FrameworkPropertyMetadata(SelectedItemTextChanged)
            );

        /// <summary>
        /// Defaults to null and has no callback, so assigning a command only stores it; nothing
        /// here executes it.
        /// </summary>
        public static readonly DependencyProperty ClearSearchTextCommandProperty = DependencyProperty.RegisterAttached(
                "ClearSearchTextCommand",
                typeof(ICommand),
                typeof(ComboBoxExtender),
                new FrameworkPropertyMetadata(null)
            );

        public static readonly DependencyProperty ClearSelectedItemCommandProperty = DependencyProperty.RegisterAttached(
                "ClearSelectedItemCommand",
                typeof(ICommand),
                typeof(ComboBoxExtender),
                new FrameworkPropertyMetadata(null)
            );

        /// <summary>
        /// Runs after each change of SearchText and writes the new value back through
        /// SetSearchText. The ?. operator keeps a null new value as null. Because the property is
        /// typed string, ToString returns the same text, so the stored value stays as it was.
        /// </summary>
        private static void SearchTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            SetSearchText(d, e.NewValue?.ToString());
        }

        public static string GetSearchText(DependencyObject obj) {
            return (string)obj.GetValue(SearchTextProperty);
        }

        public static void SetSearchText(DependencyObject obj, string value) {
            obj.SetValue(SearchTextProperty, value);

        }

        /// <summary>
        /// Mirrors SearchTextChanged for SelectedItemText: the new value is written back as a
        /// string, and null stays null.
        /// </summary>
        private static void SelectedItemTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            SetSelectedItemText(d, e.NewValue?.ToString());
        }

        public static string GetSelectedItemText(DependencyObject obj) {
            return (string)obj.GetValue(SelectedItemTextProperty);
        }

        public static void SetSelectedItemText(DependencyObject obj, string value) {
            obj.SetValue(SelectedItemTextProperty, value);
        }

        public static ICommand GetClearSearchTextCommand(DependencyObject obj) {
            return (ICommand)obj.GetValue(ClearSearchTextCommandProperty);
        }

        public static void SetClearSearchTextCommand(DependencyObject obj, ICommand value) {
            obj.SetValue(ClearSearchTextCommandProperty, value);
        }
        public static ICommand GetClearSelectedItemCommand(DependencyObject obj) {
            return (ICommand)obj.GetValue(ClearSelectedItemCommandProperty);
        }

        public static void SetClearSelectedItemCommand(DependencyObject obj, ICommand value) {
            obj.SetValue(ClearSelectedItemCommandProperty, value);
        }
    }
}
