/*
 * Immutable value wrapper that carries a login return message as its raw JSON string.
 */
namespace Dorrilia.Plugins.Excel.GUI.Classes
{
    public struct UniversalLoginReturnMessage
    {
        public UniversalLoginReturnMessage(string messageAsJson)
        {
            MessageAsJson = messageAsJson;
        }

        public string MessageAsJson { get; }
    }
}
