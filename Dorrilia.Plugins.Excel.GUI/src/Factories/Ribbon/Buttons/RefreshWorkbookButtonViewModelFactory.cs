/*
 * Builds the Refresh Workbook ribbon button. The button is enabled only while at least one tracked
 * connection exists, a user is present and the add-in is enabled. PopulateDataAsync sets icons,
 * texts and a command. The command publishes a RefreshWorksheetsMessage carrying the Guid of every
 * tracked connection. Create then calls RegisterBaseDisposables and Initialise, in that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.Integrations.Connection.Interfaces;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Excel.GUI.Interfaces;
using Dorrilia.Spreadsheet.Messages;
using Dorrilia.Plugins.Excel.GUI.ViewModels;
using Dorrilia.Plugins.Excel.GUI.ViewModels.BaseClasses;
using ReactiveUI;

namespace Dorrilia.Plugins.Excel.GUI.Factories.Ribbon.Buttons
{
    public class RefreshWorkbookButtonViewModelFactory : RibbonButtonViewModelFactoryBase<RibbonButtonViewModel>
    {
        private readonly IRibbonIconProvider _iconProvider;
        private readonly IRibbonStringProvider _stringProvider;
        private readonly ISubject<User> _userStream;
        private readonly IReactiveMessageQueue _messageQueue;
        private readonly IScheduler _scheduler;
        private readonly IConnectionSheetTracker _connectionTracker;

        public RefreshWorkbookButtonViewModelFactory(IRibbonIconProvider iconProvider,
            IRibbonStringProvider stringProvider,
            ISubject<User> userStream,
            IReactiveMessageQueue messageQueue,
            IScheduler scheduler,
            IConnectionSheetTracker connectionTracker)
            : base(messageQueue, scheduler)
        {
            _iconProvider = iconProvider;
            _stringProvider = stringProvider;
            _userStream = userStream;
            _messageQueue = messageQueue;
            _scheduler = scheduler;
            _connectionTracker = connectionTracker;
        }

        protected override IEnumerable<IDisposable> InitialiseSubscriptions(RibbonButtonViewModel viewModel)
        {
            // CombineLatest waits for a first value from the connection count, the user stream and
            // IsAddinEnabled, and recomputes IsEnabled on the scheduler after any change. For
            // example, a count of 0 keeps the button disabled even with a signed-in user and the
            // add-in enabled, while a count of 2 enables it.
            yield return _connectionTracker.ConnectionSheetTrackerViewModel.WhenAnyValue(i => i.ConnectionCount)
                .CombineLatest(_userStream, viewModel.WhenAnyValue(i => i.IsAddinEnabled),
                    (connectionCount, user, isAddinEnabled) => (connectionCount, user, isAddinEnabled))
                .ObserveOn(_scheduler)
                .Subscribe(result => viewModel.IsEnabled = result.connectionCount > 0 && result.user != null && result.isAddinEnabled);
        }

        public override Task<bool> PopulateDataAsync(RibbonButtonViewModel viewModel)
        {
            viewModel.IsVisible = true;
            // Disabled until the combined stream reports connections, a user and an enabled
            // add-in.
            viewModel.IsEnabled = false;
            viewModel.Icon32 = _iconProvider.RefreshWorkbook_32;
            viewModel.Icon48 = _iconProvider.RefreshWorkbook_48;
            viewModel.Icon64 = _iconProvider.RefreshWorkbook_64;
            viewModel.Icon128 = _iconProvider.RefreshWorkbook_128;
            // Select is deferred, so the Guids come from the tracker's Connections whenever the
            // message's consumer enumerates them, not from a copy taken at click time. The true
            // argument is passed straight through to the message.
            viewModel.Command = ReactiveCommand.Create(() => _messageQueue.Publish(new RefreshWorksheetsMessage(_connectionTracker.Connections.Select(x => x.Guid), true)));
            viewModel.Label = _stringProvider.Ribbon_RefreshAllBtn;
            viewModel.ScreenTip = _stringProvider.Ribbon_RefreshAllBtn;
            viewModel.SuperTip = _stringProvider.Ribbon_RefreshAllBtn_ToolTip;
            return Task.FromResult(true);
        }

        public override RibbonButtonViewModel Create()
        {
            var viewModel = new RibbonButtonViewModel();
            PopulateDataAsync(viewModel);
            // Called after population and before Initialise, matching the order used by the other
            // connection-driven buttons.
            RegisterBaseDisposables(viewModel);
            Initialise(viewModel);
            return viewModel;
        }
    }
}
