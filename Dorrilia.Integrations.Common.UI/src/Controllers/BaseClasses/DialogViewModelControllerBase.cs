using ReactiveUI;
using System;
using System.Collections.Generic;
using Dorrilia.Integrations.Common.UI.Interfaces;
using Dorrilia.Integrations.Common.UI.Interfaces.Messages;
using Dorrilia.Integrations.Common.UI.ViewModels;

namespace Dorrilia.Integrations.Common.UI.Controllers.BaseClasses
{
    /// <summary>
    /// Dialog controllers are initialised from a message; the message-less subscription hook yields
    /// nothing so only the message overload produces subscriptions.
    /// </summary>
    public abstract class DialogViewModelControllerBase<TViewModel, TMessage>
        : ViewModelControllerBase<TViewModel>
        where TViewModel : IReactiveObject, IHasDisposables
        where TMessage : ICreateViewMessage
    {
        /// <summary>
        /// Establish customized subscriptions based on class using this abstract base.
        /// 
        /// Any subscriptions should be returned back as IDisposable of the Subscription execution
        /// </summary>
        /// <param name="viewModel">ViewModel instance that should be subscribed to</param>
        /// <param name="message">The message that should be consumed and acted upon by the ViewModelController</param>
        /// <returns>IDisposable - this is container for the result of the .Subscribe() calls on the ViewModel</returns>
        protected abstract IEnumerable<IDisposable> InitialiseSubscriptions(TViewModel viewModel, TMessage message);

        public virtual void Initialise(TViewModel viewModel, TMessage message)
        {
            // The subscriptions are enumerated lazily, so they are only created when
            // RegisterDisposables iterates the sequence.
            viewModel.RegisterDisposables(InitialiseSubscriptions(viewModel, message));
        }

        protected override IEnumerable<IDisposable> InitialiseSubscriptions(TViewModel viewModel)
        {
            return new IDisposable[] { };
        }
    }
}
