/*
 * Builds a connected worksheet from a sheet id and name inside a ResultWrapper, or a dummy from
 * the id alone.
 */
using System.Threading.Tasks;

using Dorrilia.Integrations.Common.Classes;

namespace Dorrilia.Integrations.Connection.Interfaces
{
    public interface ICurrentConnectedWorksheetFactoryProxy
    {
        Task<ResultWrapper<IConnectedWorksheet>> TryCreateAsync(long worksheetProxyId, string worksheetProxyName);
        IConnectedWorksheet CreateDummy(long worksheetProxyId);
    }
}
