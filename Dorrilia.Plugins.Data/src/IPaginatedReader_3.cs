/*
 * Same paged observable read, here with two caller arguments passed before skip and take.
 */
using System.Threading;

namespace Dorrilia.Plugins.Data
{
    public interface IPaginatedReader<TArg1, TArg2, TResult>
    {
        System.IObservable<TResult> Read(TArg1 arg1, TArg2 arg2, uint skip = 0, uint? take = default, CancellationToken cancellationToken = default);
    }
}
