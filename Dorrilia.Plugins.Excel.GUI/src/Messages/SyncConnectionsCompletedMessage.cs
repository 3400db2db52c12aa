/*
 * Reports the outcome of a connection sync as one boolean result.
 */
namespace Dorrilia.Plugins.Excel.GUI.Messages
{
    public class SyncConnectionsCompletedMessage
    {
        public SyncConnectionsCompletedMessage(bool result)
        {
            Result = result;
        }

        public bool Result { get; }
    }
}
