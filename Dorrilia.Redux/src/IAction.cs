namespace Dorrilia.Redux
{
    /// <summary>
    /// Marker for anything that can be dispatched to a store; reducers and middlewares tell actions
    /// apart by their type.
    /// </summary>
    public interface IAction
    {
    }
}
