/*
 * Builds a ribbon button view model that, when clicked, publishes an OpenUriMessage carrying the
 * suggest-ideas address. Create makes a fresh RibbonButtonViewModel, fills its state, icons,
 * command and label through PopulateDataAsync, and then passes it to Initialise. The button has no
 * reactive state of its own, so its subscription list holds only a no-op item.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.Plugins.Excel.GUI.Interfaces;
using Dorrilia.Plugins.Excel.GUI.Messages;
using Dorrilia.Plugins.Excel.GUI.ViewModels;
using Dorrilia.Plugins.Excel.GUI.ViewModels.BaseClasses;
using ReactiveUI;

namespace Dorrilia.Plugins.Excel.GUI.Factories.Ribbon.Buttons
{
    /// <summary>
    /// The Suggest Ideas Button view model factory.
    /// </summary>
    public class SuggestIdeasButtonViewModelFactory : RibbonButtonViewModelFactoryBase<RibbonButtonViewModel>
    {
        #region Private variables
        private readonly IRibbonIconProvider _iconProvider;
        private readonly IRibbonStringProvider _stringProvider;
        private readonly IFeedbackUriProvider _feedbackUriProvider;
        /// <summary>
        /// The queue goes to the base and is also kept here because the button's command publishes
        /// to it.
        /// </summary>
        private readonly IReactiveMessageQueue _messageQueue;
        private readonly IScheduler _scheduler;
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="iconProvider"></param>
        /// <param name="stringProvider"></param>
        /// <param name="feedbackUriProvider"></param>
        /// <param name="messageQueue"></param>
        /// <param name="scheduler"></param>
        public SuggestIdeasButtonViewModelFactory(IRibbonIconProvider iconProvider, IRibbonStringProvider stringProvider, IFeedbackUriProvider feedbackUriProvider, IReactiveMessageQueue messageQueue, IScheduler scheduler) 
            : base(messageQueue, scheduler)
        {
            _iconProvider = iconProvider;
            _stringProvider = stringProvider;
            _feedbackUriProvider = feedbackUriProvider;
            _messageQueue = messageQueue;
            _scheduler = scheduler;
        }

        #region Methods
        /// <summary>
        /// Method to initialise subscriptions.
        /// </summary>
        /// <param name="viewModel"></param>
        /// <returns></returns>
        protected override IEnumerable<IDisposable> InitialiseSubscriptions(RibbonButtonViewModel viewModel)
        {
            // One Disposable.Empty gives the caller a single no-op item to dispose, so the
            // sequence is not empty even though nothing is subscribed.
            yield return Disposable.Empty;
        }

        /// <summary>
        /// Method to populate the data for the Suggest Ideas ribbon button.
        /// </summary>
        /// <param name="viewModel"></param>
        /// <returns></returns>
        public override Task<bool> PopulateDataAsync(RibbonButtonViewModel viewModel)
        {
            viewModel.IsVisible = true;
            viewModel.IsEnabled = true;
            // All five sizes are filled from the same icon set, so the button has an image at
            // whichever size is bound.
            viewModel.Icon16 = _iconProvider.SuggestAndVoteForIdeas_16;
            viewModel.Icon32 = _iconProvider.SuggestAndVoteForIdeas_32;
            viewModel.Icon48 = _iconProvider.SuggestAndVoteForIdeas_48;
            viewModel.Icon64 = _iconProvider.SuggestAndVoteForIdeas_64;
            viewModel.Icon128 = _iconProvider.SuggestAndVoteForIdeas_128;
            // The lambda reads SuggestIdeasUri when the command runs, not when the view model is
            // filled, so a click uses the provider's value at that moment; the second argument is
            // a fixed description string.
            viewModel.Command = ReactiveCommand.Create(() =>
                _messageQueue.Publish<OpenUriMessage>(new OpenUriMessage(_feedbackUriProvider.SuggestIdeasUri, "Open Suggest and Vote on Ideas")));
            viewModel.Label = _stringProvider.Ribbon_SuggestIdeas;
            // All the work above is synchronous, so the task is already complete with true when it
            // is returned.
            return Task.FromResult(true);
        }

        /// <summary>
        /// Method to create the Suggest Ideas Ribbon button view model.
        /// </summary>
        /// <returns></returns>
        public override RibbonButtonViewModel Create()
        {
            var viewModel = new RibbonButtonViewModel();
            // The task is not awaited, but the view model is still fully filled here because
            // PopulateDataAsync does all its work before returning.
            this.PopulateDataAsync(viewModel);
            // Initialise receives a view model that already has its command, icons and label.
            Initialise(viewModel);
            return viewModel;
        }
        #endregion
    }
}
