/*
 * Builds the always-visible, always-enabled Help ribbon button. PopulateDataAsync sets its icons,
 * texts and a command, and InitialiseSubscriptions adds no live updates. Create populates the view
 * model first and then calls the base class's Initialise. Clicking the button publishes an
 * OpenUriMessage carrying the help address, and whatever subscribes to the message queue then
 * opens it.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.Plugins.Excel.GUI.Interfaces;
using Dorrilia.Plugins.Excel.GUI.Messages;
using Dorrilia.Plugins.Excel.GUI.ViewModels;
using Dorrilia.Plugins.Excel.GUI.ViewModels.BaseClasses;
using ReactiveUI;

namespace Dorrilia.Plugins.Excel.GUI.Factories.Ribbon.Buttons
{
    public class HelpCommandViewModelFactory : RibbonButtonViewModelFactoryBase<RibbonButtonViewModel>
    {
        private readonly IRibbonIconProvider _iconProvider;
        private readonly IRibbonStringProvider _stringProvider;
        private readonly IHelpUriProvider _helpUriProvider;
        private readonly IReactiveMessageQueue _messageQueue;
        private readonly IScheduler _scheduler;

        public HelpCommandViewModelFactory(IRibbonIconProvider iconProvider,
            IRibbonStringProvider stringProvider,
            IHelpUriProvider helpUriProvider,
            IReactiveMessageQueue messageQueue,
            IScheduler scheduler)
            : base(messageQueue, scheduler)
        {
            _iconProvider = iconProvider;
            _stringProvider = stringProvider;
            _helpUriProvider = helpUriProvider;
            _messageQueue = messageQueue;
            _scheduler = scheduler;
        }

        protected override IEnumerable<IDisposable> InitialiseSubscriptions(RibbonButtonViewModel viewModel)
        {
            // No stream affects this button, so a single empty disposable is yielded.
            yield return Disposable.Empty;
        }


        public override Task<bool> PopulateDataAsync(RibbonButtonViewModel viewModel)
        {
            viewModel.IsVisible = true;
            viewModel.IsEnabled = true;
            viewModel.Icon32 = _iconProvider.Help_32;
            viewModel.Icon48 = _iconProvider.Help_48;
            viewModel.Icon64 = _iconProvider.Help_64;
            viewModel.Icon128 = _iconProvider.Help_128;
            // HelpUri is read inside the lambda, so each click uses the provider's current value.
            // The second argument is a fixed title string rather than one taken from the string
            // provider.
            viewModel.Command = ReactiveCommand.Create(() =>
                _messageQueue.Publish(new OpenUriMessage(_helpUriProvider.HelpUri, "Add-in Help")));
            viewModel.Label = _stringProvider.Ribbon_Help;
            viewModel.ScreenTip = _stringProvider.Ribbon_Help;
            viewModel.SuperTip = _stringProvider.Ribbon_Help_ToolTip;
            return Task.FromResult(true);
        }

        public override RibbonButtonViewModel Create()
        {
            var viewModel = new RibbonButtonViewModel();
            // The returned task is already complete, so skipping the await still leaves every
            // property set before Initialise.
            PopulateDataAsync(viewModel);
            Initialise(viewModel);
            return viewModel;
        }
    }
}
