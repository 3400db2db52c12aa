/*
 * Drives a cancellable operation: Start returns a Task, and Cancel or CancelCommand stops it.
 * Complete fires with a RefreshProgressState, and BringToFrontObservableStream emits bools.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Dorrilia.Plugins.Excel.GUI.Interfaces
{
    public delegate void OnProgressCompleteEvent(object sender, Business.RefreshProgressState refreshProgressState);
    public interface IProgressViewModel
    {
        bool InProgress { get; set; }
        ICommand CancelCommand { get; set; }
        Task Start();
        void Cancel();
        event OnProgressCompleteEvent Complete;

        IObservable<bool> BringToFrontObservableStream { get; }
    }


}
