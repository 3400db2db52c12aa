/*
 * Serializer contracts that write an object to a named file and report success synchronously or
 * asynchronously.
 */
using System.Threading.Tasks;

namespace Dorrilia.Integrations.Common.Interfaces
{
    public interface ISerializerProxyAsync<T>
    {
        Task<bool> SerializeAsync(T inputObject, string fileName);
    }

    public interface ISerializerProxy<T>
    {
        bool Serialize(T inputObject, string fileName);
    }
}
