using System.Windows;
using Dorrilia.WPF.UI.ViewModels;
using Dorrilia.WPF.UI.Views;

namespace Dorrilia.Office.AddIn.Views
{
    /// <summary>
    /// The dialog of Classes.DorriliaMessageBox; gives its view model the window so the button
    /// commands can close it.
    /// </summary>
    public partial class MessageDialogView : DorriliaWindow
    {
        public MessageDialogView()
        {
            InitializeComponent();
        }

        private void Window_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is MessageDialogViewModel vm)
            {
                vm.DialogWindow = this;
            }
        }
    }
}
