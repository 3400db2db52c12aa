/*
 * Shows a modal WPF message dialog bound to a MessageDialogViewModel and returns the button the
 * user chose. Every overload forwards to the five-argument Show and fills in the values it lacks,
 * with OK as the default button set. The overloads that return void drop the result.
 */
using System.Diagnostics.CodeAnalysis;
using Dorrilia.Office.AddIn.ViewModels;
using Dorrilia.Plugins.Excel.GUI;
using Dorrilia.WPF.UI;
using Dorrilia.WPF.UI.ViewModels;
using Dorrilia.Office.AddIn.Views;
using System.Windows;

namespace Dorrilia.Office.AddIn.Classes
{
    /// <summary>
    /// Entry points for the view-model-based dialog; overloads without a title use "Dorrilia" and
    /// none supply a second message.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static class DorriliaMessageBox
    {
        public static void Show(string message)
        {
            Show(null, "Dorrilia", message, string.Empty, DorriliaButton.OK);
        }
        
        public static void Show(string message, string title)
        {
            Show(null, title, message, string.Empty, DorriliaButton.OK);
        }
        public static void Show(Window owner, string message)
        {
            Show(owner, "Dorrilia", message, string.Empty, DorriliaButton.OK);
        }
        
        public static void Show(Window owner, string title, string message)
        {
            Show(owner, title, message, string.Empty, DorriliaButton.OK);
        }

        public static DorriliaDlgResult Show(string title, string message, DorriliaButton buttons)
        {
            return Show(null, title, message, string.Empty, buttons);
        }

        public static DorriliaDlgResult Show(Window owner, string title, string message, DorriliaButton buttons)
        {
            return Show(owner, title, message, string.Empty, buttons);
        }
        
        
        /// <summary>
        /// The view model becomes the DataContext before ShowDialog. ShowDialog blocks until the
        /// window closes, so the model's DialogResult is read only after the command that closed
        /// the window has set it.
        /// </summary>
        public static DorriliaDlgResult Show(Window owner, string title, string message1, string message2, DorriliaButton buttons)
        {
            var model = new MessageDialogViewModel(title, message1, message2, buttons);
            var dlg = new MessageDialogView {DataContext = model};
            dlg.ShowDialog();
            return model.DialogResult;
        }
        
    }
}
