/*
 * Builds the Ask The Community ribbon button, whose click publishes an OpenUriMessage on the
 * shared message queue instead of opening anything itself. Create makes a new view model, fills in
 * its flags, icons, label and command through PopulateDataAsync, and then passes it to the base
 * class's Initialise. The only subscription this factory contributes is a no-op.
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

    public class AskTheCommunityButtonViewModelFactory : RibbonButtonViewModelFactoryBase<RibbonButtonViewModel>
    {
        private readonly IRibbonIconProvider _iconProvider;
        private readonly IRibbonStringProvider _stringProvider;
        private readonly IHelpUriProvider _helpUriProvider;
        /// <summary>
        /// This queue also goes to the base constructor; it is kept here so the button's command
        /// can publish on the same queue.
        /// </summary>
        private readonly IReactiveMessageQueue _messageQueue;
        private readonly IScheduler _scheduler;

        public AskTheCommunityButtonViewModelFactory(IRibbonIconProvider iconProvider, IRibbonStringProvider stringProvider,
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
        /// Yields only Disposable.Empty, so the button reacts to no stream and keeps the state
        /// PopulateDataAsync gives it unless other code changes it.
        /// </summary>
        protected override IEnumerable<IDisposable> InitialiseSubscriptions(RibbonButtonViewModel viewModel)
        {
            yield return Disposable.Empty;
        }

        public override Task<bool> PopulateDataAsync(RibbonButtonViewModel viewModel)
        {
            viewModel.IsVisible = true;
            viewModel.IsEnabled = true;

            viewModel.Icon16 = _iconProvider.AsktheCommunity_16;
            viewModel.Icon32 = _iconProvider.AsktheCommunity_32;
            viewModel.Icon48 = _iconProvider.AsktheCommunity_48;
            viewModel.Icon64 = _iconProvider.AsktheCommunity_64;
            viewModel.Icon128 = _iconProvider.AsktheCommunity_128;

            // The lambda reads AskTheCommunityUri each time the command runs, not when the button
            // is built.
            viewModel.Command = ReactiveCommand.Create(() =>
            {
                _messageQueue.Publish(new OpenUriMessage(_helpUriProvider.AskTheCommunityUri, "Open Ask The Community"));
            });

            viewModel.Label = _stringProvider.Ribbon_AskTheCommunity;

            return Task.FromResult(true);
        }

        public override RibbonButtonViewModel Create()
        {
            var viewModel = new RibbonButtonViewModel();

            // The returned task is not awaited. PopulateDataAsync does all its work synchronously,
            // so the view model is fully filled in before Initialise runs.
            this.PopulateDataAsync(viewModel);

            this.Initialise(viewModel);

            return viewModel;
        }
    }
}
