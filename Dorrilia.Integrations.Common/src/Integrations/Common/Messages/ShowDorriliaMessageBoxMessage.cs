namespace Dorrilia.Integrations.Common.Messages
{
    /// <summary>
    /// Asks the add-in's UI to show a message box with the given text.
    /// </summary>
    public class ShowDorriliaMessageBoxMessage
    {
        public ShowDorriliaMessageBoxMessage(string message)
        {
            Message = message;
        }

        public string Message { get; }
    }
}
