/*
 * Builds the ribbon button that opens the online user guide. PopulateDataAsync gives it fixed
 * icons and text, and a command that publishes an OpenUriMessage carrying the help URI and a
 * caption. No stream changes the button afterwards, so InitialiseSubscriptions yields only an
 * empty disposable. Create populates the view model before calling Initialise.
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
    public class ObsazaButtonViewModelFactory : RibbonButtonViewModelFactoryBase<RibbonButtonViewModel>
    {
        private readonly IRibbonIconProvider _iconProvider;
        private readonly IRibbonStringProvider _stringProvider;
        private readonly IHelpUriProvider _helpUriProvider;
        private readonly IReactiveMessageQueue _messageQueue;
        private readonly IScheduler _scheduler;

        public ObsazaButtonViewModelFactory(IRibbonIconProvider iconProvider, IRibbonStringProvider stringProvider,
                                              IHelpUriProvider helpUriProvider, IReactiveMessageQueue messageQueue, IScheduler scheduler)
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
            // Yielding Disposable.Empty keeps the iterator well formed while giving the caller
            // nothing to undo.
            yield return Disposable.Empty;
        }

        public override Task<bool> PopulateDataAsync(RibbonButtonViewModel viewModel)
        {
            viewModel.IsVisible = true;
            viewModel.IsEnabled = true;

            viewModel.Icon16 = _iconProvider.OnlineUserGuide_16;
            viewModel.Icon32 = _iconProvider.OnlineUserGuide_32;
            viewModel.Icon48 = _iconProvider.OnlineUserGuide_48;
            viewModel.Icon64 = _iconProvider.OnlineUserGuide_64;
            viewModel.Icon128 = _iconProvider.OnlineUserGuide_128;

            // The property access sits inside the lambda, so the URI is read from the provider
            // each time the button is clicked, not once when the button is created.
            viewModel.Command = ReactiveCommand.Create(() => _messageQueue.Publish(new OpenUriMessage(_helpUriProvider.OnlineHelpUri, "Open Online User Guide")));

            viewModel.Label = _stringProvider.Ribbon_OnlineUserGuide;
            viewModel.ScreenTip = _stringProvider.Ribbon_OnlineUserGuide;
            viewModel.SuperTip = _stringProvider.Ribbon_OnlineUserGuide_ToolTip;
            // The task is already complete, because all the work above is synchronous.
            return Task.FromResult(true);
        }

        public override RibbonButtonViewModel Create()
        {
            var viewModel = new RibbonButtonViewModel();
            PopulateDataAsync(viewModel);
            Initialise(viewModel);

            return viewModel;
        }
    }
}
