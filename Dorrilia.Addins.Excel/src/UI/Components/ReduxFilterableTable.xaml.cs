/*
 * Shows a filterable list with a label and a filter box, and raises events for the host to act on.
 * The control does not change the list itself. Setting ViewModel calls Apply, which binds the view
 * model and rebuilds the label so that a parenthesised count is coloured. Filter text and row
 * selections are passed on as FilterEvent and SelectionChangedEvent, but only when the user typed
 * or clicked them.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Dorrilia.Addins.Excel.Components.Model;

namespace Dorrilia.Addins.UI.Components
{
    /// <summary>
    ///     Interaction logic for ReduxFilterableTable.xaml
    /// </summary>
    public partial class ReduxFilterableTable
    {
        /// <summary>
        /// Backing field for ViewModel; assigning it directly skips Apply.
        /// </summary>
        public ReduxFilterableTableViewModel _viewModel;

        public class ReduxFilterableTableSelectionEventArgs : EventArgs
        {
            public FilterableTableItem SelectedItem { get; set; }

            public ReduxFilterableTableSelectionEventArgs(FilterableTableItem selected)
            {
                SelectedItem = selected;
            }
        }

        public class ReduxFilterableTableFilterEventArgs : EventArgs
        {
            public string Filter { get; set; }

            public ReduxFilterableTableFilterEventArgs(string filter)
            {
                Filter = filter;
            }
        }

        /// <summary>
        /// Apply runs only when the new value differs by Equals from the current one, so assigning
        /// an equal model does not rebind. Null is stored but not applied.
        /// </summary>
        public ReduxFilterableTableViewModel ViewModel
        {
            get => _viewModel;
            set
            {
                if (_viewModel == null || !_viewModel.Equals(value))
                {
                    _viewModel = value;
                    if (value == null)
                    {
                        return;
                    }

                    Apply(value);
                }
            }
        }

        /// <summary>
        /// One brush shared by every instance, used for the count part of the label.
        /// </summary>
        public static SolidColorBrush CountColor =
            (SolidColorBrush)new BrushConverter().ConvertFromString("#348AE1");

        public ReduxFilterableTable()
        {
            InitializeComponent();
            // Set after InitializeComponent so it overrides any border the XAML gives the filter
            // box.
            filterBox.BorderBrush = new SolidColorBrush(Colors.White);
        }

        public void Apply(ReduxFilterableTableViewModel viewModel)
        {
            DataContext = viewModel;
            FilterableTable.ScrollIntoView(viewModel.SelectedMember);

            TableLabel.Inlines.Clear();
            // Takes the first parenthesised text, e.g. "Members (12)" gives "(12)", so the label
            // reads "Members " followed by "(12)" in CountColor. With no parentheses the count is
            // empty and the full label is shown.
            var countText = Regex.Match(viewModel.TableLabel, @"\(([^)]*)\)").Value;
            TableLabel.Text = countText.Length == 0
                ? viewModel.TableLabel
                : viewModel.TableLabel.Replace(countText, "");

            TableLabel.Inlines.Add(new Run(countText) { Foreground = CountColor });
        }

        private void textChanged(object sender, TextChangedEventArgs e)
        {
            // Text changes made while the box lacks keyboard focus, such as ones set from code,
            // raise no FilterEvent.
            if (!((TextBox)sender).IsKeyboardFocused)
            {
                return;
            }

            var filterEventArgs =
                new ReduxFilterableTableFilterEventArgs(((TextBox)sender).Text);

            FilterEvent?.Invoke(this, filterEventArgs);
        }

        private void FilterableTable_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only selections made while the list holds mouse capture, that is by a click, are
            // reported. Changes that come from binding are skipped.
            if (!((ListView)sender).IsMouseCaptured)
            {
                return;
            }

            // Skips events whose original source is not a ListView, and cleared selections.
            var table = e.OriginalSource as ListView;
            if (table?.SelectedItem == null)
            {
                return;
            }

            var args =
                new ReduxFilterableTableSelectionEventArgs((FilterableTableItem)table.SelectedItem);
            SelectionChangedEvent?.Invoke(this, args);
        }

        /// <summary>
        /// Both events are typed as plain EventHandler, so subscribers must cast the args to the
        /// matching nested EventArgs type.
        /// </summary>
        public event EventHandler SelectionChangedEvent;
        public event EventHandler FilterEvent;
    }
}
