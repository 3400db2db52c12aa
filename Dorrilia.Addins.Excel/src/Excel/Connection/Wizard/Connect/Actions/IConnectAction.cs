using Dorrilia.Redux;

namespace Dorrilia.Addins.Excel.Connection.Wizard.Connect.Actions
{
    /// <summary>
    /// Marks actions of the wizard's connect page.
    /// </summary>
    public interface IConnectAction : IAction
    {
    }
}
