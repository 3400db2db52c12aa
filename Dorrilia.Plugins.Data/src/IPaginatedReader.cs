/*
 * Declares a cancellable, paged read whose results arrive as an observable.
 */
using System.Threading;
    namespace Dorrilia.Plugins.Data
{
    public interface IPaginatedReader<TResult>
    {
        System.IObservable<TResult> Read(uint skip = 0, uint? take = default, CancellationToken cancellationToken = default);
    }
}
