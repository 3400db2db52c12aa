/*
 * Declares readers that stream results for three to six leading arguments, each followed by the
 * same skip, take and cancellation parameters. Results arrive through an IObservable rather than
 * as one finished list. Because skip and take are unsigned, a negative offset or count cannot be
 * passed. Since skip defaults to 0 and take to null, a caller who passes only the leading
 * arguments asks for no paging.
 */
namespace Dorrilia.Plugins.Data
{
    using System;
    using System.Threading;

    public interface IPaginatedReader<TArg1, TArg2, TArg3, TResult>
    {
        /// <summary>
        /// Pass skip and take by name or in order after the three leading arguments.
        /// </summary>
        IObservable<TResult> Read(
            TArg1 arg1,
            TArg2 arg2,
            TArg3 arg3,
            uint skip = 0,
            uint? take = null,
            CancellationToken cancellationToken = default
        );
    }

    public interface IPaginatedReader<TArg1, TArg2, TArg3, TArg4, TResult>
    {
        IObservable<TResult> Read(
            TArg1 arg1,
            TArg2 arg2,
            TArg3 arg3,
            TArg4 arg4,
            uint skip = 0,
            uint? take = null,
            CancellationToken cancellationToken = default
        );
    }

    public interface IPaginatedReader<TArg1, TArg2, TArg3, TArg4, TArg5, TResult>
    {
        IObservable<TResult> Read(
            TArg1 arg1,
            TArg2 arg2,
            TArg3 arg3,
            TArg4 arg4,
            TArg5 arg5,
            uint skip = 0,
            uint? take = null,
            CancellationToken cancellationToken = default
        );
    }

    public interface IPaginatedReader<TArg1, TArg2, TArg3, TArg4, TArg5, TArg6, TResult>
    {
        /// <summary>
        /// The six-argument form has the same trailing paging parameters as the shorter forms.
        /// </summary>
        IObservable<TResult> Read(
            TArg1 arg1,
            TArg2 arg2,
            TArg3 arg3,
            TArg4 arg4,
            TArg5 arg5,
            TArg6 arg6,
            uint skip = 0,
            uint? take = null,
            CancellationToken cancellationToken = default
        );
    }
}
