using Dorrilia.Redux;

namespace Dorrilia.Addins.Excel.Connection.Wizard.Filter.Actions
{
    /// <summary>
    /// Marks actions of the wizard's filter page.
    /// </summary>
    public interface IFilterAction : IAction
    {
    }
}
