/*
 * Turns delegates into WPF ICommand objects. The parameterless and generic forms convert their
 * delegates into the object-based pair, so CanExecute and Execute always run through the same two
 * fields.
 */
using System;
using System.Windows.Input;

namespace Dorrilia.WPF.UI.Commands
{
    /// <summary>
    /// ICommand over delegates; with no canExecute it can always run. WPF asks CanExecute again
    /// whenever CommandManager suggests a requery.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Predicate<object> _canExecute;

        public RelayCommand(Action<object> execute, Predicate<object> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public RelayCommand(Action execute, Func<bool> canExecute = null)
            : this(_ => execute(), canExecute == null ? (Predicate<object>)null : _ => canExecute())
        {
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        /// <summary>
        /// With no predicate the answer is true for any parameter, null included.
        /// </summary>
        public bool CanExecute(object parameter) => _canExecute == null || _canExecute(parameter);

        public void Execute(object parameter) => _execute(parameter);
    }

    public class RelayCommand<T> : RelayCommand
    {
        public RelayCommand(Action<T> execute, Predicate<T> canExecute = null)
            : base(x => execute((T)x), canExecute == null ? (Predicate<object>)null : x => canExecute((T)x))
        {
        }
    }
}
