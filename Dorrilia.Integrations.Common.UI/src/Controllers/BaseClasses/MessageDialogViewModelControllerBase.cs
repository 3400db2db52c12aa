/*
 * Connects a message dialog view model to the caches and streams carried by an
 * IShowMessageDialogMessage. InitialiseSubscriptions gives the view model the message's message
 * and command caches and mirrors them into its collections. It turns each command option into a
 * CommandViewModel whose execution runs the option's action and then publishes a closed notice and
 * a stateful close request on the shared queue. Title, subtitle and message type are copied from
 * the message's subjects, and most streams are observed on the injected scheduler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.Integrations.Common.UI.Enumerations;
using Dorrilia.Integrations.Common.UI.Interfaces.Messages.DialogMessages;
using Dorrilia.Integrations.Common.UI.Messages;
using Dorrilia.Integrations.Common.UI.Messages.DialogMessages;
using Dorrilia.Integrations.Common.UI.Messages.MessageSenders;
using Dorrilia.Integrations.Common.UI.ViewModels;
using DynamicData;
using DynamicData.Binding;
using ReactiveUI;

namespace Dorrilia.Integrations.Common.UI.Controllers.BaseClasses
{
    public abstract class MessageDialogViewModelControllerBase<T> : DialogViewModelControllerBase<DialogViewModel, T>
        where T : IShowMessageDialogMessage
    {
        #region Properties
        /// <summary>
        /// Scheduler on which the cache, command and title streams are observed before they update
        /// view model properties.
        /// </summary>
        protected readonly IScheduler Scheduler;
        protected IReactiveMessageQueue MessageQueue { get; }

        #endregion
        #region Constructor(s)
        protected MessageDialogViewModelControllerBase(
            IReactiveMessageQueue messageQueue,
            IScheduler scheduler
        )
        {
            Scheduler = scheduler ?? throw new ArgumentNullException(nameof(scheduler));
            MessageQueue = messageQueue ?? throw new ArgumentNullException(nameof(messageQueue));
        }
        #endregion
        #region overrides of ControllerBase<T>
        /// <summary>
        /// This is an iterator, so its body runs only as the returned sequence is enumerated: the
        /// cache assignments and bindings happen step by step, and each yielded subscription goes
        /// to the caller to dispose.
        /// </summary>
        protected override IEnumerable<IDisposable> InitialiseSubscriptions(DialogViewModel viewModel, T message)
        {
            // The view model receives the message's own cache instance, so items added to the
            // message later still reach Messages through Connect.
            viewModel.MessageCache = message.MessagesSourceCache;

            yield return viewModel.MessageCache
                .Connect()
                .ObserveOn(Scheduler)
                .Bind(viewModel.Messages)
                .Subscribe();

            viewModel.CommandCache = message.CommandsSourceCache;

            // Transform builds a CommandViewModel for each option the cache adds or updates, and
            // Bind keeps Commands in step on Scheduler.
            yield return viewModel.CommandCache.Connect()
                .Transform(
                    c =>
                    {
                        var vm = new CommandViewModel();

                        // Steps run in order: IsExecuting is set, the option's action runs, the
                        // closed notice with the message id and DialogResponse result is
                        // published, then the stateful close request. An exception from
                        // CommandAction skips both publishes and leaves IsExecuting true.
                        vm.Command = ReactiveCommand.Create(
                            () =>
                            {
                                vm.IsExecuting = true;
                                c.CommandAction.Invoke();

                                this.MessageQueue.Publish(
                                    new MessageDialogOnClosedMessage(
                                        message.Id,
                                        c.DialogResponse()
                                    )
                                );

                                this.MessageQueue.PublishStateful(
                                    new CloseMessageDialogMessage(
                                        message.Id
                                    )
                                );

                                vm.IsExecuting = false;
                            },
                            c.CanExecuteCommand.ObserveOn(Scheduler)
                                .CombineLatest(
                                    vm.WhenAnyValue(o => o.IsExecuting).ObserveOn(Scheduler),
                                    (a, b) => a && !b
                                )
                        );

                        // These subscriptions are not yielded, so they are not among the returned
                        // disposables.
                        c.CommandText.ObserveOn(Scheduler).Subscribe(t => vm.Text = t);
                        c.IsVisible.ObserveOn(Scheduler).Subscribe(v => vm.IsVisible = v);

                        //allow the window to be closed
                        if (c.SortOrder == (int) StandardDialogButtons.Cancel)
                        {
                            // An option whose SortOrder is -1 becomes the window's close command
                            // and drives close-button visibility; if several options match, the
                            // last one transformed wins.
                            viewModel.CloseCommand = vm.Command;
                            c.IsVisible.ObserveOn(Scheduler).Subscribe(v => viewModel.CloseButtonIsVisible = v);
                            vm.IsCancel = true;
                        }
                        else
                        {
                            // Every option that is not Cancel is marked default, so more than one
                            // command may carry IsDefault.
                            vm.IsDefault = true;
                        }

                        return vm;
                    }
                )
                .ObserveOn(Scheduler)
                .Bind(viewModel.Commands)
                .Subscribe();

            yield return  message.TitleStream
                .ObserveOn(Scheduler)
                .Subscribe(t => viewModel.Title = t);

            yield return  message.SubtitleStream
                .ObserveOn(Scheduler)
                .Subscribe(t => viewModel.Description = t);

            yield return  message.MessageTypeStream
                .ObserveOn(Scheduler)
                .Subscribe(t => viewModel.MessageType = t);

            // LastMessage follows the final item whenever Count changes and becomes null when
            // Messages is empty. Replacing an item without changing Count does not update it.
            yield return viewModel.Messages.ObservableForProperty(o => o.Count)
                .Subscribe(
                    c =>
                    {
                        viewModel.LastMessage = viewModel.Messages.LastOrDefault()?.Message;
                    }
                );
        }
        #endregion
        #region Implementation of IViewModelController<in DialogViewModel>
        /// <summary>
        /// Nothing to set up here; all wiring is done in InitialiseSubscriptions.
        /// </summary>
        public void Initialise(DialogViewModel viewModel)
        { }

        public override Task<bool> PopulateDataAsync(DialogViewModel viewModel)
        {
            // There is no data to load, so the task completes at once with true.
            return Task.FromResult(true);
        }
        #endregion
    }
}
