using System;

namespace Dorrilia.Core.WPF.UI.Commands
{
    /// <summary>
    /// The relay command of Dorrilia.WPF.UI under the namespace the Excel GUI imports.
    /// </summary>
    public class RelayCommand : Dorrilia.WPF.UI.Commands.RelayCommand
    {
        public RelayCommand(Action<object> execute, Predicate<object> canExecute = null) : base(execute, canExecute)
        {
        }
    }
}
