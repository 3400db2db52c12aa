/*
 * Code-behind for the pivot user control; its dimension combo box clears its IPivotObject filter
 * when focus leaves the box while it is closed.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using Dorrilia.Plugins.Excel.GUI.Interfaces;

namespace Dorrilia.Plugins.Excel.GUI.UserControls
{
    [ExcludeFromCodeCoverage]
    public partial class PivotControl : UserControl
    {
        public PivotControl()
        {
            InitializeComponent();
        }
        /// <summary>
        /// A sender that is not a ComboBox, an open drop-down or a data context that is not an
        /// IPivotObject each leave the filter as it is.
        /// </summary>
        private void DimensionCombo_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!(sender is ComboBox comboBox))
                return;

            // do not clear filter if context is still alive
            if (comboBox.IsDropDownOpen)
                return;

            // Attempt to clear the filters
            if (!(comboBox.DataContext is IPivotObject pivot))
                return;

            pivot.ClearFilter();
        }
    }
}
