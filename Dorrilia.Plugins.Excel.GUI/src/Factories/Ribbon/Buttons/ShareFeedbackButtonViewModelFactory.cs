/*
 * Builds the Share Feedback ribbon button, which is always visible and enabled; its click
 * publishes an OpenUriMessage for IFeedbackUriProvider.ShareFeedbackUri. It reuses the
 * ProvideFeedback icon set and the same URI and friendly text as
 * ProvideFeedbackButtonViewModelFactory. It differs only in its label and in setting no screen tip
 * or super tip. Create populates a fresh view model and then calls the base Initialise.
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

    public class ShareFeedbackButtonViewModelFactory : RibbonButtonViewModelFactoryBase<RibbonButtonViewModel>
    {
        private readonly IRibbonIconProvider _iconProvider;
        private readonly IRibbonStringProvider _stringProvider;
        private readonly IFeedbackUriProvider _feedbackUriProvider;
        private readonly IReactiveMessageQueue _messageQueue;
        private readonly IScheduler _scheduler;

        public ShareFeedbackButtonViewModelFactory(IRibbonIconProvider iconProvider, IRibbonStringProvider stringProvider,
                                             IFeedbackUriProvider feedbackUriProvider, IReactiveMessageQueue messageQueue,
                                             IScheduler scheduler)
            : base(messageQueue, scheduler)
        {
            this._iconProvider = iconProvider;
            this._stringProvider = stringProvider;
            this._feedbackUriProvider = feedbackUriProvider;
            this._messageQueue = messageQueue;
            this._scheduler = scheduler;
        }

        /// <summary>
        /// A lone Disposable.Empty: no reactive updates are attached to this button.
        /// </summary>
        protected override IEnumerable<IDisposable> InitialiseSubscriptions(RibbonButtonViewModel viewModel)
        {
            yield return Disposable.Empty;
        }

        public override Task<bool> PopulateDataAsync(RibbonButtonViewModel viewModel)
        {
            viewModel.IsVisible = true;
            viewModel.IsEnabled = true;

            // The icons come from the ProvideFeedback set, so both feedback buttons look the same
            // and differ only in their labels.
            viewModel.Icon16 = _iconProvider.ProvideFeedback_16;
            viewModel.Icon32 = _iconProvider.ProvideFeedback_32;
            viewModel.Icon48 = _iconProvider.ProvideFeedback_48;
            viewModel.Icon64 = _iconProvider.ProvideFeedback_64;
            viewModel.Icon128 = _iconProvider.ProvideFeedback_128;

            viewModel.Command = ReactiveCommand.Create(() =>
            {
                // The feedback address is read each time the command executes.
                _messageQueue.Publish(new OpenUriMessage(_feedbackUriProvider.ShareFeedbackUri, "Open Share your Feedback"));
            });

            // ScreenTip and SuperTip are not set here, unlike the Provide Feedback button.
            viewModel.Label = _stringProvider.Ribbon_ShareFeedback;

            return Task.FromResult(true);
        }

        public override RibbonButtonViewModel Create()
        {
            var viewModel = new RibbonButtonViewModel();

            // Not awaited. PopulateDataAsync has done all its work when it returns, so Initialise
            // receives a complete view model.
            this.PopulateDataAsync(viewModel);

            this.Initialise(viewModel);

            return viewModel;
        }
    }
}
