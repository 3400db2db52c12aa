/*
 * Exposes a read-only identifier of any chosen type.
 */
namespace Dorrilia.Integrations.Common.Interfaces
{
    public interface IHasId<T>
    {
        T Id { get; }
    }
}
