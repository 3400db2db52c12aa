/*
 * Code-behind for the data sources dialog, a DorriliaWindow. The user can drag the window by a
 * border, and hyperlinks open outside the dialog. The window centres itself when it loads, and OK
 * or Cancel ends it through DialogResult.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;
using Dorrilia.WPF.UI.Classes;

namespace Dorrilia.Plugins.Excel.GUI.Views
{
    /// <summary>
    ///     Interaction logic for DataSourcesView.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class DataSourcesView : DorriliaWindow
    {
        public DataSourcesView()
        {
            InitializeComponent();
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is down, so it runs only on a real press.
            if (e.ButtonState == MouseButtonState.Pressed)
                DragMove();
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Hands the link's absolute URI to Process.Start instead of letting the hyperlink
            // navigate inside the dialog.
            var dodLink = new ProcessStartInfo(e.Uri.AbsoluteUri);
            Process.Start(dodLink);

            // Marking the event handled stops WPF's own navigation for this link.
            e.Handled = true;
        }

        /// <summary>
        /// Ensures that the data sources window is centered over the program.
        /// </summary>

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // With an owner, WPF can centre over it; without one, DialogHelper positions the
            // window instead.
            if (Owner != null)
            {
                WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                DialogHelper.Center(this);
            }
        }
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
