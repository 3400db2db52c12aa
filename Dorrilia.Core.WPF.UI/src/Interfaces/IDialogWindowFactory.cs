using System;

namespace Dorrilia.Core.WPF.UI.Interfaces
{
    /// <summary>
    /// Opens the windows asked for by ICreateDialogWindowMessage and closes them on CloseDialogWindowMessage.
    /// </summary>
    public interface IDialogWindowFactory
    {
        void CreateDialogWindow(ICreateDialogWindowMessage message);

        void CloseDialogWindow(Guid guid);
    }
}
