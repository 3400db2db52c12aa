namespace Dorrilia.Redux
{
    /// <summary>
    /// Base of actions the action log writes at error level.
    /// </summary>
    public class ErrorLogAction : IAction
    {
    }

    /// <summary>
    /// Base of actions the action log writes at info level.
    /// </summary>
    public class InfoLogAction : IAction
    {
    }
}
