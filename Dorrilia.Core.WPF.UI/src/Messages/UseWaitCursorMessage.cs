namespace Dorrilia.Core.WPF.UI.Messages
{
    /// <summary>
    /// Asks for the wait cursor until a matching StopUseWaitCursorMessage.
    /// </summary>
    public class UseWaitCursorMessage
    {
    }
}
