using Dorrilia.Redux;

namespace Dorrilia.Addins.Excel.Connection.Actions
{
    /// <summary>
    /// Marks actions that change the connection list.
    /// </summary>
    public interface IConnectionAction : IAction
    {
    }
}
