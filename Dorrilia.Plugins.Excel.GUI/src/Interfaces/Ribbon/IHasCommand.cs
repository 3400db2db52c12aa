/*
 * A ribbon control part exposing an ICommand, with its Execute and CanExecute.
 */
using System.Windows.Input;

namespace Dorrilia.Plugins.Excel.GUI.Interfaces.Ribbon
{
    public interface IHasCommand
    {
        ICommand Command { get; }
    }
}
