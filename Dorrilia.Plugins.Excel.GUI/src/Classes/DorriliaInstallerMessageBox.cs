/*
 * Shows the installer's modal message dialogs by pairing an InstallerMessageDialogViewModel with
 * an InstallerMessageDialogView and opening it with ShowDialog inside an arrow WaitCursor block.
 * The update prompt and the two-message overload return the view model's DialogResult and store
 * the chosen delay in DelayDays. The one-button Show returns nothing and leaves DelayDays alone.
 * Read DelayDays only after a Show call returns, because it is set once the dialog has closed.
 */
using Installer.Helpers.View;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;
using Dorrilia.Core.WPF.UI;
using Dorrilia.Plugins.Excel.GUI.ViewModels;
using Dorrilia.Plugins.Excel.GUI.Views;
using Installer.Helpers;

namespace Dorrilia.Plugins.Excel.GUI.Classes
{
    [ExcludeFromCodeCoverage]
    public class DorriliaInstallerMessageBox
    {
        /// <summary>
        /// Days chosen in the delay list of the latest prompt that returned a result, or 0 if the
        /// user picked no delay.
        /// </summary>
        public int DelayDays { get; private set; }

        /// <summary>
        /// Shows a single OK message titled "Dorrilia". It does not change DelayDays, so the value
        /// from an earlier prompt stays in place.
        /// </summary>
        public void Show(Window owner, string message, bool autoClose = false)
        {
            var viewModel = new InstallerMessageDialogViewModel(
                "Dorrilia",
                message,
                MessageBoxButton.OK
                );
            var window = new InstallerMessageDialogView
            {
                DataContext = viewModel,
                AutoCloseWindow = autoClose,
                Owner = owner
            };

            using (new WaitCursor(Cursors.Arrow))
            {
                window.ShowDialog();
            }
        }

        /// <summary>
        /// Asks whether to take the available updates, with Yes, No and Cancel buttons and no owner
        /// window, using the updater title and message strings.
        /// </summary>
        public DorriliaDlgResult Show()
        {
            return Show(null, InstallerUIStrings.Installer_Updater, InstallerUIStrings.Installer_UpdatesAvailable, MessageBoxButton.YesNoCancel);
        }

        private DorriliaDlgResult Show(Window owner, string title, string message, MessageBoxButton buttons, bool autoClose = false)
        {
            var viewModel = new InstallerMessageDialogViewModel(
                title,
                message,
                buttons
                );
            var window = new InstallerMessageDialogView
            {
                DataContext = viewModel,
                AutoCloseWindow = autoClose,
                Owner = owner
            };

            using (new WaitCursor(Cursors.Arrow))
            {
                window.ShowDialog();
                // This is read after ShowDialog returns so it holds the user's final choice. A
                // null SelectedDelay becomes 0 days.
                DelayDays = viewModel.SelectedDelay != null ? viewModel.SelectedDelay.DelayDays : 0;
                return viewModel.DialogResult;
            }
        }

        public DorriliaDlgResult Show(Window owner, string title, string message1, string message2, MessageBoxButton buttons)
        {
            var viewModel = new InstallerMessageDialogViewModel(
                title,
                message1,
                message2,
                buttons
            );
            var window = new InstallerMessageDialogView
            {
                DataContext = viewModel,
                AutoCloseWindow = false,
                Owner = owner
            };

            using (new WaitCursor(Cursors.Arrow))
            {
                window.ShowDialog();
                // This captures the delay the same way as the private overload, so either prompt
                // leaves DelayDays set for the caller.
                DelayDays = viewModel.SelectedDelay != null ? viewModel.SelectedDelay.DelayDays : 0;
                return viewModel.DialogResult;
            }
        }
    }
}
