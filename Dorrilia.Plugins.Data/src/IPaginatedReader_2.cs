/*
 * Same paged observable read, but with one caller argument passed before skip and take.
 */
using System.Threading;

namespace Dorrilia.Plugins.Data
{
    public interface IPaginatedReader<TArg1, TResult>
    {
        System.IObservable<TResult> Read(TArg1 arg1, uint skip = 0, uint? take = default, CancellationToken cancellationToken = default);
    }
}
