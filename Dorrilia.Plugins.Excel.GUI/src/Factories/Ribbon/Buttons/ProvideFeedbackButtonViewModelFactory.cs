/*
 * Produces the Provide Feedback ribbon button, which is always visible and enabled. Its click
 * publishes an OpenUriMessage for the feedback address from IFeedbackUriProvider. Unlike the
 * help-link buttons, it also fills ScreenTip and SuperTip. Create populates a new view model and
 * then calls the base Initialise, and the factory contributes no live subscriptions.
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

    public class ProvideFeedbackButtonViewModelFactory : RibbonButtonViewModelFactoryBase<RibbonButtonViewModel>
    {
        private readonly IRibbonIconProvider _iconProvider;
        private readonly IRibbonStringProvider _stringProvider;
        /// <summary>
        /// Source of ShareFeedbackUri, the address the command asks to open.
        /// </summary>
        private readonly IFeedbackUriProvider _feedbackUriProvider;
        private readonly IReactiveMessageQueue _messageQueue;
        private readonly IScheduler _scheduler;

        public ProvideFeedbackButtonViewModelFactory(IRibbonIconProvider iconProvider, IRibbonStringProvider stringProvider,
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
        /// Yields only Disposable.Empty, so no stream from this factory updates the button after it
        /// is built.
        /// </summary>
        protected override IEnumerable<IDisposable> InitialiseSubscriptions(RibbonButtonViewModel viewModel)
        {
            yield return Disposable.Empty;
        }

        public override Task<bool> PopulateDataAsync(RibbonButtonViewModel viewModel)
        {
            viewModel.IsVisible = true;
            viewModel.IsEnabled = true;

            viewModel.Icon16 = _iconProvider.ProvideFeedback_16;
            viewModel.Icon32 = _iconProvider.ProvideFeedback_32;
            viewModel.Icon48 = _iconProvider.ProvideFeedback_48;
            viewModel.Icon64 = _iconProvider.ProvideFeedback_64;
            viewModel.Icon128 = _iconProvider.ProvideFeedback_128;

            viewModel.Command = ReactiveCommand.Create(() =>
            {
                // ShareFeedbackUri is read on each click. The friendly text is the same one
                // ShareFeedbackButtonViewModelFactory uses, so the two buttons publish identical
                // messages.
                _messageQueue.Publish(new OpenUriMessage(_feedbackUriProvider.ShareFeedbackUri, "Open Share your Feedback"));
            });

            viewModel.Label = _stringProvider.Ribbon_ProvideFeedback;
            // The screen tip reuses the label string as its title, and the longer ToolTip string
            // goes into SuperTip.
            viewModel.ScreenTip = _stringProvider.Ribbon_ProvideFeedback;
            viewModel.SuperTip = _stringProvider.Ribbon_ProvideFeedback_ToolTip;

            return Task.FromResult(true);
        }

        public override RibbonButtonViewModel Create()
        {
            var viewModel = new RibbonButtonViewModel();

            // Not awaited, but PopulateDataAsync completes synchronously, so every property is set
            // before Initialise runs.
            this.PopulateDataAsync(viewModel);

            this.Initialise(viewModel);

            return viewModel;
        }
    }
}
