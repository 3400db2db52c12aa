/*
 * Deserializer contracts for files: the async form returns a ResultWrapper, the sync form a bool
 * plus out value.
 */
using System.Threading.Tasks;
using Dorrilia.Integrations.Common.Classes;

namespace Dorrilia.Integrations.Common.Interfaces
{
    public interface IDeserializerProxyAsync<T>
    {
        Task<ResultWrapper<T>> TryDeserializeAsync(string fileName);
    }

    public interface IDeserializerProxy <T>
    {
        bool TryDeserialize(string fileName, out T outputObject);
    }
}
