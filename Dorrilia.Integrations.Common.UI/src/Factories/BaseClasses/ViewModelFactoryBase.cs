/*
 * Builds view models in a fixed order: construct, optionally pre-initialise, register
 * subscriptions, then start data population.
 */
using System;
using ReactiveUI;
using global::Dorrilia.Integrations.Common.UI.Controllers.BaseClasses;
using global::Dorrilia.Integrations.Common.UI.Interfaces;

namespace Dorrilia.Integrations.Common.UI.Factories.BaseClasses
{
    /// <summary>
    /// Allows instantiation and initialisation of generated ViewModels
    /// </summary>
    public abstract class ViewModelFactoryBase<TViewModel> : ViewModelControllerBase<TViewModel>, IViewModelFactory<TViewModel> where TViewModel : IReactiveObject, IHasDisposables, new()
    {
        public virtual TViewModel Create()
        {
            // Passing null means the pre-initialiser step is skipped.
            return Create(null);
        }
        
        public virtual TViewModel Create(Action<TViewModel> preInitializer)
        {
            var viewModel = new TViewModel();
            
            preInitializer?.Invoke(viewModel);
            
            // Subscriptions are registered before population, so data written by PopulateDataAsync
            // reaches streams that are already wired.
            Initialise(viewModel);

            // The returned task is not awaited, so the view model is returned whatever state that
            // task is in.
            PopulateDataAsync(viewModel);
                
            return viewModel;
        }
    }
}
