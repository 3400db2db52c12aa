/*
 * Saves a connected worksheet by sheet id, reads one back by id and name into a ResultWrapper, and
 * removes its properties; saving and removal report success as a bool.
 */
#region Using Directives

using System.Threading.Tasks;

using Dorrilia.Integrations.Common.Classes;

#endregion

namespace Dorrilia.Integrations.Connection.Interfaces
{
    public interface ICurrentConnectedWorksheetSerializerProxy
    {
        Task<bool> SerializeAsync(IConnectedWorksheet inputObject, long sheetId);

        Task<ResultWrapper<IConnectedWorksheet>> TryDeserializeAsync(long sheetId, string sheetName);

        Task<bool> TryRemoveAllPropertiesAsync(IConnectedWorksheet outputObject);
    }
}
