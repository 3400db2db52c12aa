/*
 * Two controllers specialise the shared message-dialog base: one for plain message dialogs and one
 * for progress dialogs, and each passes the message queue and scheduler straight through. The
 * progress controller marks the dialog as showing progress and then binds it to the message's
 * status stream. It also binds either the indeterminate flag stream or the percentage stream,
 * depending on the message, before adding the base subscriptions. Every stream update is observed
 * on the scheduler before it touches the view model.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using static Dorrilia.CoreLib.Extensions;
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.Integrations.Common.UI.Controllers.BaseClasses;
using Dorrilia.Integrations.Common.UI.Interfaces.Messages.DialogMessages;
using Dorrilia.Integrations.Common.UI.ViewModels;

namespace Dorrilia.Integrations.Common.UI.Controllers
{
    public class MessageDialogViewModelController : MessageDialogViewModelControllerBase<IShowMessageDialogMessage>
    {
        public MessageDialogViewModelController(IReactiveMessageQueue messageQueue, IScheduler scheduler) : base(messageQueue, scheduler)
        {
        }
    }
    
    public class ProgressDialogViewModelController : MessageDialogViewModelControllerBase<IShowProgressDialogMessage>
    {
        public ProgressDialogViewModelController(IReactiveMessageQueue messageQueue, IScheduler scheduler) : base(messageQueue, scheduler)
        {
        }
        
        /// <summary>
        /// Because this is an iterator, nothing in the body runs, not even the HasProgress
        /// assignment, until the returned sequence is enumerated.
        /// </summary>
        protected override IEnumerable<global::System.IDisposable> InitialiseSubscriptions(DialogViewModel viewModel, IShowProgressDialogMessage message)
        {
            viewModel.HasProgress = true;
            
            yield return message.StatusStream.ObserveOn(Scheduler).Subscribe(t => viewModel.Status = t);
            
            // The message's IsIndeterminate flag picks one mode: the indeterminate options stream
            // can later toggle the flag, while determinate mode feeds Progress from the percentage
            // stream.
            if (message.IsIndeterminate)
            {
                viewModel.IsIndeterminate = true;

                yield return message.IndeterminateOptions?.IsIndeterminateStream
                    .ObserveOn(Scheduler)
                    .Subscribe(o => viewModel.IsIndeterminate = o);
            }
            else
            {
                yield return message.DeterminateOptions?.PercentageProgressStream
                    .ObserveOn(Scheduler)
                    .Subscribe(o => viewModel.Progress = o);
            }

            // The base subscriptions are yielded after the progress ones, so both sets go back to
            // the caller together.
            foreach (var sub in base.InitialiseSubscriptions(viewModel, message))
            {
                yield return sub;
            }
            
        }
    }
}
