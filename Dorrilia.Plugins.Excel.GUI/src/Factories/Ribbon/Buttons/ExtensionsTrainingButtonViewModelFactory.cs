/*
 * Creates the Extensions Training ribbon button. PopulateDataAsync sets it visible and enabled and
 * assigns five icon sizes from 16 to 128 and the label. It also assigns a command that publishes
 * an OpenUriMessage for ExtensionsTrainingUri on the message queue. Create runs that on a fresh
 * view model and then calls the base Initialise; no subscriptions are added.
 */
namespace Dorrilia.Plugins.Excel.GUI.Factories.Ribbon.Buttons
{
    using System;
    using System.Collections.Generic;
    using System.Reactive.Concurrency;
    using System.Reactive.Disposables;
    using System.Threading.Tasks;
    using CoreLib.Interfaces;
    using Interfaces;
    using Messages;
    using ReactiveUI;
    using ViewModels;
    using ViewModels.BaseClasses;

    public class ExtensionsTrainingButtonViewModelFactory : RibbonButtonViewModelFactoryBase<RibbonButtonViewModel>
    {
        private readonly IRibbonIconProvider _iconProvider;
        private readonly IRibbonStringProvider _stringProvider;
        private readonly IHelpUriProvider _helpUriProvider;
        /// <summary>
        /// This queue is passed to the base as well; this copy is the one the click handler
        /// publishes to.
        /// </summary>
        private readonly IReactiveMessageQueue _messageQueue;
        private readonly IScheduler _scheduler;

        public ExtensionsTrainingButtonViewModelFactory(IRibbonIconProvider iconProvider, IRibbonStringProvider stringProvider,
                                             IHelpUriProvider helpUriProvider, IReactiveMessageQueue messageQueue,
                                             IScheduler scheduler)
            : base(messageQueue, scheduler)
        {
            this._iconProvider = iconProvider;
            this._stringProvider = stringProvider;
            this._helpUriProvider = helpUriProvider;
            this._messageQueue = messageQueue;
            this._scheduler = scheduler;
        }

        /// <summary>
        /// Only Disposable.Empty is yielded, so this factory wires no reactive updates to the
        /// button.
        /// </summary>
        protected override IEnumerable<IDisposable> InitialiseSubscriptions(RibbonButtonViewModel viewModel)
        {
            yield return Disposable.Empty;
        }

        public override Task<bool> PopulateDataAsync(RibbonButtonViewModel viewModel)
        {
            viewModel.IsVisible = true;
            viewModel.IsEnabled = true;

            viewModel.Icon16 = _iconProvider.ExtensionsTraining_16;
            viewModel.Icon32 = _iconProvider.ExtensionsTraining_32;
            viewModel.Icon48 = _iconProvider.ExtensionsTraining_48;
            viewModel.Icon64 = _iconProvider.ExtensionsTraining_64;
            viewModel.Icon128 = _iconProvider.ExtensionsTraining_128;

            // The command publishes and returns at once; opening the address is left to whatever
            // handles OpenUriMessage on the queue.
            viewModel.Command = ReactiveCommand.Create(() =>
            {
                _messageQueue.Publish(new OpenUriMessage(_helpUriProvider.ExtensionsTrainingUri, "Open Extensions Training"));
            });

            viewModel.Label = _stringProvider.Ribbon_ExtensionsTraining;

            // Always true and already complete, so Create's unawaited call has finished before
            // Initialise runs.
            return Task.FromResult(true);
        }

        public override RibbonButtonViewModel Create()
        {
            var viewModel = new RibbonButtonViewModel();

            this.PopulateDataAsync(viewModel);

            this.Initialise(viewModel);

            return viewModel;
        }
    }
}
