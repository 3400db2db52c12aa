/*
 * Adds asynchronous creation on top of the synchronous factory by running the ordinary Create on
 * an injected ITaskScheduler.
 */
using System.Threading.Tasks;
using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Integrations.Common.UI.Interfaces;
using ReactiveUI;

namespace Dorrilia.Integrations.Common.UI.Factories.BaseClasses
{
    public abstract class AsyncViewModelFactoryBase<TViewModel> : ViewModelFactoryBase<TViewModel>, IAsyncViewModelFactory<TViewModel> where TViewModel : IReactiveObject, IHasDisposables, new()
    {
        protected readonly ITaskScheduler Scheduler;
        
        protected AsyncViewModelFactoryBase(ITaskScheduler scheduler)
        {
            Scheduler = scheduler;
        }

        /// <summary>
        /// The whole synchronous Create sequence runs inside the scheduler's InvokeAsync, including
        /// the pre-initialiser, subscriptions and data population.
        /// </summary>
        public virtual async Task<TViewModel> CreateAsync(global::System.Action<TViewModel> preInitializer)
        {
            return await Scheduler.InvokeAsync(() => Create(preInitializer));
        }
    }
}
