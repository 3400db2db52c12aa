using System;
using System.Collections.Generic;
using ReactiveUI;
using System.Threading.Tasks;
using Dorrilia.Integrations.Common.UI.Interfaces;

namespace Dorrilia.Integrations.Common.UI.Controllers.BaseClasses
{
    public abstract class ViewModelControllerBase<TViewModel> : IViewModelController<TViewModel> where TViewModel : IReactiveObject, IHasDisposables
    {
        /// <summary>
        /// Establish customized subscriptions based on class using this abstract base.
        /// 
        /// Any subscriptions should be returned back as IDisposable of the Subscription execution
        /// </summary>
        /// <param name="viewModel">ViewModel instance that should be subscribed to</param>
        /// <returns>IDisposable - this is container for the result of the .Subscribe() calls on the ViewModel</returns>
        protected abstract IEnumerable<IDisposable> InitialiseSubscriptions(TViewModel viewModel);
        public abstract Task<bool> PopulateDataAsync(TViewModel viewModel);

        /// <summary>
        /// Subscriptions are created only when RegisterDisposables enumerates them, and their
        /// lifetime is then owned by the view model.
        /// </summary>
        public void Initialise(TViewModel viewModel)
        {
            viewModel.RegisterDisposables(InitialiseSubscriptions(viewModel));
        }
    }
}
