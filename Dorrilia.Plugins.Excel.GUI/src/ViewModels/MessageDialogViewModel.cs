using Dorrilia.WPF.UI;

namespace Dorrilia.Plugins.Excel.GUI.ViewModels
{
    /// <summary>
    /// Dorrilia.WPF.UI's message dialog view model with Dorrilia.Plugins.Excel.GUI's MessageBoxButton (same members in the same order as DorriliaButton).
    /// </summary>
    public class MessageDialogViewModel : WPF.UI.ViewModels.MessageDialogViewModel
    {
        public MessageDialogViewModel(string title, string message1, string message2, MessageBoxButton buttons)
            : base(title, message1, message2, (DorriliaButton)buttons)
        {
        }
    }
}
