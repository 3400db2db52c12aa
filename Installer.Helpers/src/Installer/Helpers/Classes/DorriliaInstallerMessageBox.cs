/*
 * Shows the installer's modal message dialog and reports what the user chose. Each Show builds an
 * InstallerMessageDialogViewModel, binds it to a new InstallerMessageDialogView and blocks in
 * ShowDialog. The overloads that return a result then read the view model's DialogResult and copy
 * the chosen delay into DelayDays.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;
using Dorrilia.WPF.UI;
using Dorrilia.WPF.UI.Classes;
using Dorrilia.Plugins.Excel.GUI;
using Installer.Helpers.View;
using Installer.Helpers.ViewModel;
using MessageBoxButton = Dorrilia.WPF.UI.MessageBoxButton;

namespace Installer.Helpers.Classes
{
    [ExcludeFromCodeCoverage]
    public class DorriliaInstallerMessageBox
    {
        public void Show(Window owner, string message, bool autoClose = false)
        {
            InstallerMessageDialogViewModel mdvm = new InstallerMessageDialogViewModel("Dorrilia", message, MessageBoxButton.OK);
            InstallerMessageDialogView mdv = new InstallerMessageDialogView() { DataContext = mdvm, Owner = owner };

            using (new WaitCursor(Cursors.Arrow)) { mdv.ShowDialog(); }
        }

        /// <summary>
        /// Number of days in the delay the user picked during the most recent result-returning
        /// Show; it is written only after ShowDialog returns, so read it after the call.
        /// </summary>
        public int DelayDays { get; private set; }

        /// <summary>
        /// Asks about available updates with Yes, No and Cancel and no owner window, so the view
        /// centres itself on the screen instead of on an owner.
        /// </summary>
        public DorriliaDlgResult Show()
        {
            return Show(null, InstallerUIStrings.Installer_Updater, InstallerUIStrings.Installer_UpdatesAvailable,
                MessageBoxButton.YesNoCancel, false);
        }

        private DorriliaDlgResult Show(Window owner, string title, string message, MessageBoxButton buttons, bool autoClose = false)
        {
            InstallerMessageDialogViewModel mdvm = new InstallerMessageDialogViewModel(title, message, buttons);
            InstallerMessageDialogView mdv = new InstallerMessageDialogView() { DataContext = mdvm, Owner = owner };

            using (new WaitCursor(Cursors.Arrow))
            {
                mdv.ShowDialog();
                // Falls back to 0 days when no delay is selected.
                DelayDays = mdvm.SelectedDelay != null ? mdvm.SelectedDelay.DelayDays : 0;
                return mdvm.DialogResult;
            }
        }

        public DorriliaDlgResult Show(Window owner, string title, string message1, string message2, MessageBoxButton buttons)
        {
            InstallerMessageDialogViewModel mdvm = new InstallerMessageDialogViewModel(title, message1, message2, buttons);
            InstallerMessageDialogView mdv = new InstallerMessageDialogView() { DataContext = mdvm, Owner = owner };

            using (new WaitCursor(Cursors.Arrow))
            {
                mdv.ShowDialog();
                DelayDays = mdvm.SelectedDelay.DelayDays;
                return mdvm.DialogResult;
            }
        }
    }
}
