using System;
using System.Windows.Input;

namespace Dorrilia.Plugins.Excel.GUI
{
    /// <summary>A command that always can run and runs the given action, ignoring the parameter.</summary>
    public class ActionCommand : ICommand
    {
        private readonly Action _action;

        public ActionCommand(Action action)
        {
            _action = action;
        }

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => _action();
    }
}
