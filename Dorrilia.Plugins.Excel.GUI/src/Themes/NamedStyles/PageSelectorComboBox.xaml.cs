/*
 * Flips the expander toggle button on a left-button press and swallows the press.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Dorrilia.Plugins.Excel.GUI.Themes.NamedStyles
{
    [ExcludeFromCodeCoverage]
    public partial class PageSelectorComboBox
    {
        private void Expander_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!(sender is ToggleButton toggleButton))
                return;

            // IsChecked is bool?, so a null state stays null.
            toggleButton.IsChecked = !toggleButton.IsChecked;
            // Stops the button's own click toggle from undoing the flip.
            e.Handled = true;
        }
    }
}
