/*
 * Event handlers for the DimensionComboBox style dictionary.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Dorrilia.Plugins.Excel.GUI.Interfaces;

namespace Dorrilia.Plugins.Excel.GUI.Themes.NamedStyles
{
    [ExcludeFromCodeCoverage]
    public partial class DimensionComboBox
    {
        /// <summary>
        /// Only checks the sender and its IPivotObject context; Handled stays unset, so the press
        /// reaches the toggle button as usual.
        /// </summary>
        private void ToggleButton_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!(sender is ToggleButton toggleButton))
                return;

            // Attempt to get dictionary context
            if (!(toggleButton.DataContext is IPivotObject pivot))
                return;
        }

        /// <summary>
        /// Handling the request keeps enclosing scroll viewers from scrolling to this element.
        /// </summary>
        private void OnRequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            e.Handled = true;
        }
    }
}
