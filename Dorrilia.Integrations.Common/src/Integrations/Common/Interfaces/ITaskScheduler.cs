/*
 * Rx scheduler that can also run actions or functions and return awaitable tasks.
 */
using System;
using System.Reactive.Concurrency;
using System.Threading.Tasks;

namespace Dorrilia.Integrations.Common.Interfaces
{
    public interface ITaskScheduler : IScheduler
    {
        Task InvokeAsync(Action action);

        Task<T> InvokeAsync<T>(Func<T> func);
    }
}
