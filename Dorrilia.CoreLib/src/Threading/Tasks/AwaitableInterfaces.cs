/*
 * Lets any type be used with await: GetAwaiter returns an awaiter that reports completion, takes
 * continuations through INotifyCompletion and supplies the result.
 */
using System.Runtime.CompilerServices;

namespace Dorrilia.CoreLib.Threading.Tasks
{
    public interface IAwaitable
    {
        IAwaiter GetAwaiter();
    }

    public interface IAwaitable<T>
    {
        IAwaiter<T> GetAwaiter();
    }

    public interface IAwaiter : INotifyCompletion
    {
        bool IsCompleted { get; }
        void GetResult();
    }

    public interface IAwaiter<T> : INotifyCompletion
    {
        bool IsCompleted { get; }
        T GetResult();
    }
}
