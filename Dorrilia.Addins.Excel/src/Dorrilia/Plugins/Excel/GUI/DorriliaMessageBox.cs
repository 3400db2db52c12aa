/*
 * Shows modal message dialogs built from a MessageDialogView bound to a MessageDialogViewModel and
 * owned by the given WPF window. Each overload builds the view model, attaches it as the view's
 * DataContext and blocks on ShowDialog. The two- and three-argument forms with a title turn the
 * nullable WPF result into a WinForms DialogResult. The five-argument form returns the result
 * stored on the view model.
 */
using System.Windows;
using System.Windows.Forms;
using Dorrilia.Plugins.Excel.GUI.Views;
using Dorrilia.Plugins.Excel.GUI.ViewModels;
using MessageBoxButton = Dorrilia.Plugins.Excel.GUI.ViewModels.MessageBoxButton;

namespace Dorrilia.Plugins.Excel.GUI
{
    public static class DorriliaMessageBox
    {
        /// <summary>
        /// Shows a modal OK dialog with the fixed title "Dorrilia"; its result is ignored.
        /// </summary>
        public static void Show(Window owner, string message)
        {
            var viewModel = new MessageDialogViewModel("Dorrilia", message, ViewModels.MessageBoxButton.OK);
            var messageDialogView = new MessageDialogView {DataContext = viewModel, Owner = owner};

            var dialogResult = messageDialogView.ShowDialog();
        }

        /// <summary>
        /// Uses the caller's title and always offers only the OK button.
        /// </summary>
        public static DialogResult Show(Window owner, string title, string message)
        {
            var viewModel = new MessageDialogViewModel(title, message, ViewModels.MessageBoxButton.OK);
            var messageDialogView = new MessageDialogView { DataContext = viewModel, Owner = owner };

            var dialogResult = messageDialogView.ShowDialog();

            // ShowDialog returns a nullable bool, so only true becomes OK, while false or null
            // both become Cancel.
            return dialogResult.HasValue && dialogResult.Value
                ? DialogResult.OK
                : DialogResult.Cancel;
        }

        /// <summary>
        /// The requested buttons reach the view model, but the result is still reduced to OK or
        /// Cancel, so different non-true answers all come back as Cancel.
        /// </summary>
        public static DialogResult Show(Window owner, string title, string message, ViewModels.MessageBoxButton buttons)
        {
            var viewModel = new MessageDialogViewModel(title, message, buttons);
            var messageDialogView = new MessageDialogView { DataContext = viewModel, Owner = owner };

            var dialogResult = messageDialogView.ShowDialog();

            return dialogResult.HasValue && dialogResult.Value
                ? DialogResult.OK
                : DialogResult.Cancel;
        }

        public static DialogResult Show(Window owner, string title, string message1, string message2, ViewModels.MessageBoxButton buttons)
        {
            var viewModel = new MessageDialogViewModel(title, message1, message2, buttons);
            var messageDialogView = new MessageDialogView { DataContext = viewModel, Owner = owner };

            messageDialogView.ShowDialog();

            // This overload ignores the return value of ShowDialog and reports whatever the view
            // model holds in DialogResult once the dialog has closed.
            return viewModel.DialogResult;
        }

    }
}
