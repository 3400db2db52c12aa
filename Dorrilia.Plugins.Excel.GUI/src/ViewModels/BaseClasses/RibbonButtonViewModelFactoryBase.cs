/*
 * Builds ribbon button view models in a fixed order: Create makes a new T, calls
 * PopulateDataAsync, hooks it to the add-in's enable and disable messages, then calls Initialise
 * for the subclass's own set-up.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.Integrations.Common.Messages;
using Dorrilia.Integrations.Common.UI.Factories.BaseClasses;

namespace Dorrilia.Plugins.Excel.GUI.ViewModels.BaseClasses
{
    /// <summary>
    /// Base of the ribbon button factories: fills the button, follows the add-in's enabled state
    /// (Disable/EnableAddInMessage set IsAddinEnabled), then starts the button's own subscriptions.
    /// </summary>
    public abstract class RibbonButtonViewModelFactoryBase<T> : ViewModelFactoryBase<T> where T : RibbonButtonViewModel, new()
    {
        private readonly IReactiveMessageQueue _baseMessageQueue;
        private readonly IScheduler _baseScheduler;

        protected RibbonButtonViewModelFactoryBase(IReactiveMessageQueue messageQueue, IScheduler scheduler)
        {
            _baseMessageQueue = messageQueue;
            _baseScheduler = scheduler;
        }

        public override T Create()
        {
            var viewModel = new T();
            PopulateDataAsync(viewModel);
            // Registered before Initialise, so any subscriptions a subclass starts there come
            // after the enabled-state ones.
            RegisterBaseDisposables(viewModel);
            Initialise(viewModel);
            return viewModel;
        }

        protected void RegisterBaseDisposables(T viewModel)
        {
            // ObserveOn delivers each message on _baseScheduler, so IsAddinEnabled changes on that
            // scheduler whatever thread posted the message; the subscriptions are handed to the
            // view model through RegisterDisposable.
            viewModel.RegisterDisposable(_baseMessageQueue.MessageStream<DisableAddInMessage>()
                .ObserveOn(_baseScheduler)
                .Subscribe(_ => viewModel.IsAddinEnabled = false));
            viewModel.RegisterDisposable(_baseMessageQueue.MessageStream<EnableAddInMessage>()
                .ObserveOn(_baseScheduler)
                .Subscribe(_ => viewModel.IsAddinEnabled = true));
        }
    }
}
