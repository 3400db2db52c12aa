using System.Windows;
using Dorrilia.Plugins.Excel.GUI.ViewModels;
using Dorrilia.Plugins.Excel.GUI.Views;

namespace Dorrilia.Plugins.Excel.GUI
{
    /// <summary>
    /// The add-in's message box (MessageDialogView); titles default to "Dorrilia". Dorrilia.Addins.Excel has an older copy
    /// (WinForms DialogResult, no ShowErrorIcon).
    /// </summary>
    public static class DorriliaMessageBox
    {
        public static DorriliaDlgResult Show(Window owner, string caption, bool ShowErrorIcon = true)
        {
            return Show(owner, "Dorrilia", caption, string.Empty, MessageBoxButton.OK, ShowErrorIcon);
        }

        public static DorriliaDlgResult Show(Window owner, string title, string message)
        {
            return Show(owner, title, message, string.Empty, MessageBoxButton.OK);
        }

        public static DorriliaDlgResult Show(Window owner, string title, string message, MessageBoxButton buttons, bool ShowErrorIcon = true)
        {
            return Show(owner, title, message, string.Empty, buttons, ShowErrorIcon);
        }

        /// <summary>
        /// ShowErrorIcon: MessageDialogView has no icon, so it does not change what is shown.
        /// </summary>
        public static DorriliaDlgResult Show(Window owner, string title, string message1, string message2, MessageBoxButton buttons, bool ShowErrorIcon = true)
        {
            var viewModel = new MessageDialogViewModel(title, message1, message2, buttons);
            var view = new MessageDialogView { DataContext = viewModel, Owner = owner };
            view.ShowDialog();
            return viewModel.DialogResult;
        }
    }
}
