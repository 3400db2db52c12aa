namespace Dorrilia.Office.AddIn.Themes.NamedStyles
{
    using System.Diagnostics.CodeAnalysis;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;

    /// <summary>
    /// The code behind for the PageSelectorComboBox style.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class PageSelectorComboBox
    {
        /// <summary>
        /// Event fired to change the state of the toggle button.
        /// </summary>
        /// <param name="sender">PreviewMouseLeftButtonDown in the XAML control.</param>
        /// <param name="e">Mouse button events.</param>
        private void Expander_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only a ToggleButton sender is handled; anything else lets the click continue
            // normally.
            if (!(sender is ToggleButton button))
            {
                return;
            }

            // Flipping the state here and marking the event handled replaces the default click
            // handling, which would otherwise toggle again or be lost to the drop-down capturing
            // the mouse.
            button.IsChecked = !button.IsChecked;
            e.Handled = true;
        }
    }
}
