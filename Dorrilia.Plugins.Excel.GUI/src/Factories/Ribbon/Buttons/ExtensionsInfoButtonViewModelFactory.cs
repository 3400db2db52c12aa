/*
 * Builds the ribbon button for the extensions information page. The button is always shown and
 * enabled, and its click posts an OpenUriMessage carrying the address from
 * IHelpUriProvider.ExtensionsInfoUri. Create fills a new view model through PopulateDataAsync
 * before calling the base Initialise, and the factory adds no subscriptions of its own.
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

    public class ExtensionsInfoButtonViewModelFactory : RibbonButtonViewModelFactoryBase<RibbonButtonViewModel>
    {
        private readonly IRibbonIconProvider _iconProvider;
        private readonly IRibbonStringProvider _stringProvider;
        private readonly IHelpUriProvider _helpUriProvider;
        /// <summary>
        /// This queue is shared with the base class through its constructor; it is held here so the
        /// command lambda can reach it.
        /// </summary>
        private readonly IReactiveMessageQueue _messageQueue;
        private readonly IScheduler _scheduler;

        public ExtensionsInfoButtonViewModelFactory(IRibbonIconProvider iconProvider, IRibbonStringProvider stringProvider,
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
        /// A single Disposable.Empty means nothing is subscribed for this button, so this factory
        /// never toggles its visibility or enabled state later.
        /// </summary>
        protected override IEnumerable<IDisposable> InitialiseSubscriptions(RibbonButtonViewModel viewModel)
        {
            yield return Disposable.Empty;
        }

        /// <summary>
        /// Runs synchronously and returns an already-completed task holding true. There is no
        /// failure path, so callers never receive false from it.
        /// </summary>
        public override Task<bool> PopulateDataAsync(RibbonButtonViewModel viewModel)
        {
            viewModel.IsVisible = true;
            viewModel.IsEnabled = true;

            viewModel.Icon16 = _iconProvider.DorriliaExtensionsInformation_16;
            viewModel.Icon32 = _iconProvider.DorriliaExtensionsInformation_32;
            viewModel.Icon48 = _iconProvider.DorriliaExtensionsInformation_48;
            viewModel.Icon64 = _iconProvider.DorriliaExtensionsInformation_64;
            viewModel.Icon128 = _iconProvider.DorriliaExtensionsInformation_128;

            // ExtensionsInfoUri is read inside the lambda, so each click uses the provider's value
            // at that moment.
            viewModel.Command = ReactiveCommand.Create(() =>
            {
                _messageQueue.Publish(new OpenUriMessage(_helpUriProvider.ExtensionsInfoUri, "Open Extensions Information"));
            });

            viewModel.Label = _stringProvider.Ribbon_DorriliaExtensionsInfo;

            return Task.FromResult(true);
        }

        public override RibbonButtonViewModel Create()
        {
            var viewModel = new RibbonButtonViewModel();

            // Not awaited. The task is already complete on return, so the view model is fully
            // populated before Initialise sees it.
            this.PopulateDataAsync(viewModel);

            this.Initialise(viewModel);

            return viewModel;
        }
    }
}
