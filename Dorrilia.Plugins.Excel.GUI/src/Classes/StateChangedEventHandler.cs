/*
 * Delegate for state-change events that pass only the sender, with no event arguments.
 */
namespace Dorrilia.Plugins.Excel.GUI.Classes
{
    public delegate void StateChangedEventHandler (object sender);
}
