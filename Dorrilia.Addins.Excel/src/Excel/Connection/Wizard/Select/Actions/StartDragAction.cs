/*
 * Defines a select action with no data; only its type distinguishes it.
 */
using Dorrilia.Redux;

namespace Dorrilia.Addins.Excel.Connection.Wizard.Select.Actions {
    public class StartDragAction : ISelectAction {
    }
}
