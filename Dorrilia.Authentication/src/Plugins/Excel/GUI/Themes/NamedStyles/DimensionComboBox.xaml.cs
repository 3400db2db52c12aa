/*
 * Code-behind for a resource dictionary, holding event handlers that its styles can wire up.
 */
using Dorrilia.Plugins.Excel.GUI.Interfaces;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using Application = System.Windows.Application;

namespace Dorrilia.Plugins.Excel.GUI.Themes.NamedStyles
{
    [ExcludeFromCodeCoverage]
    public partial class DimensionComboBox : ResourceDictionary
    {
        #region Methods

        private void ToggleButton_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!(sender is ToggleButton toggle))
            {
                return;
            }
        }
        #endregion

        private void OnRequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            // Marking the request handled stops it from routing further up, so enclosing scroll
            // viewers do not scroll to bring the element into view.
            e.Handled = true;
        }
    }
}
