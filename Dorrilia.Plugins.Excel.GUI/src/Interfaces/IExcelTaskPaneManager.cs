using System;

namespace Dorrilia.Plugins.Excel.GUI.Interfaces
{
    /// <summary>
    /// Decorating interface for the TaskPaneManager
    /// </summary>
    public interface IExcelTaskPaneManager
    {
        bool IsVisible { get; }
        IObservable<bool> IsVisibleStream { get; }

        void Show();
        void Hide();
    }
}
