namespace Dorrilia.Core.WPF.UI.Messages
{
    /// <summary>
    /// Ends one UseWaitCursorMessage.
    /// </summary>
    public class StopUseWaitCursorMessage
    {
    }
}
