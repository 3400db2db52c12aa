using Dorrilia.Redux;

namespace Dorrilia.Addins.Excel.Connection.Wizard.Select.Actions
{
    /// <summary>
    /// Marks actions of the wizard's select (pivot) page; the wizard UI reducer hands them to the select UI reducer.
    /// </summary>
    public interface ISelectAction : IAction
    {
    }
}
