/*
 * Asynchronously builds a connected workbook from a workbook proxy inside a ResultWrapper, or
 * makes a dummy from a name alone.
 */
using System.Threading.Tasks;

using Dorrilia.Integrations.Common.Classes;
using Dorrilia.Spreadsheet.Interfaces;

namespace Dorrilia.Integrations.Connection.Interfaces
{
    public interface ICurrentConnectedWorkbookFactoryProxy
    {
        Task<ResultWrapper<IConnectedWorkbook>> TryCreateAsync(IWorkbookProxy workbookProxy);
        IConnectedWorkbook CreateDummy(string workbookName);
    }
}
