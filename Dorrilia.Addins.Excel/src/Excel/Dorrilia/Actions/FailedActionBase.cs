/*
 * Base class for failure actions. It is an error-log action that carries an optional message, and
 * the message stays null when the parameterless constructor is used.
 */
using Dorrilia.Redux;

namespace Dorrilia.Addins.Excel.Dorrilia.Actions {
    public class FailedActionBase : ErrorLogAction {
        public FailedActionBase() { }

        public FailedActionBase(string message) {
            Message = message;
        }

        public string Message { get; }
    }
}
