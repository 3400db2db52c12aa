/*
 * Saves a connected workbook under a workbook name and reports success as a bool.
 */
#region Using Directives

using System.Threading.Tasks;

#endregion

namespace Dorrilia.Integrations.Connection.Interfaces
{
    public interface ICurrentConnectedWorkbookSerializerProxy
    {
        Task<bool> SerializeAsync(IConnectedWorkbook inputObject, string workbookName);
    }
}
