/*
 * Builds the ribbon view model for the refresh button, whose command publishes a
 * RefreshWorksheetMessage. The button starts visible and disabled. A subscription enables it only
 * while the connection sheet tracker reports an active connection, a user is present and the
 * add-in is enabled. Create wires these steps together in a fixed order on a new view model.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Dorrilia.CoreLib.Interfaces;
using ReactiveUI;
using Dorrilia.Integrations.Connection;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Excel.GUI.Interfaces;
using Dorrilia.Plugins.Excel.GUI.Messages;
using Dorrilia.Plugins.Excel.GUI.ViewModels;
using Dorrilia.Plugins.Excel.GUI.ViewModels.BaseClasses;

namespace Dorrilia.Plugins.Excel.GUI.Factories.Ribbon.Buttons
{
    public class RefreshGenericButtonViewModelFactory : RibbonButtonViewModelFactoryBase<RibbonButtonViewModel>
    {
        private readonly IRibbonIconProvider _iconProvider;
        private readonly IRibbonStringProvider _stringProvider;
        private readonly ISubject<User> _userStream;
        private readonly IReactiveMessageQueue _messageQueue;
        private readonly IScheduler _scheduler;
        private readonly IConnectionSheetTracker _connectionTracker;

        public RefreshGenericButtonViewModelFactory(IRibbonIconProvider iconProvider,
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
            // CombineLatest waits until the active connection, the user and IsAddinEnabled have
            // each emitted once. Both WhenAnyValue sources emit their current values on
            // subscription, so the user stream gates the first update.
            yield return _connectionTracker.ConnectionSheetTrackerViewModel
                .WhenAnyValue(i => i.ActiveConnection)
                .CombineLatest(
                    _userStream, viewModel.WhenAnyValue(i => i.IsAddinEnabled), (connection, user, isAddinEnabled) =>
                        (connection, user, isAddinEnabled))
                .ObserveOn(_scheduler)
                .Subscribe(result =>
                {
                    // Any active connection enables refresh, read-only or writable, unlike the
                    // show/hide changes button, which also requires IsWritable.
                    viewModel.IsEnabled = result.connection != null && result.user != null && result.isAddinEnabled;
                });
        }

        public override Task<bool> PopulateDataAsync(RibbonButtonViewModel viewModel)
        {
            viewModel.IsVisible = true;

            // The button stays disabled until the subscription has a combined value, so one
            // created before any user arrives cannot be clicked.
            viewModel.IsEnabled = false;

            viewModel.Icon32 = _iconProvider.Refresh_32;
            viewModel.Icon48 = _iconProvider.Refresh_48;
            viewModel.Icon64 = _iconProvider.Refresh_64;
            viewModel.Icon128 = _iconProvider.Refresh_128;
            viewModel.Command = ReactiveCommand.Create(() =>
            {
                _messageQueue.Publish(new RefreshWorksheetMessage());
            });
            viewModel.Label = _stringProvider.Ribbon_RefreshBtn;
            viewModel.ScreenTip = _stringProvider.Ribbon_RefreshBtn;
            viewModel.SuperTip = _stringProvider.Ribbon_RefreshBtn_ToolTip;
            return Task.FromResult(true);
        }

        public override RibbonButtonViewModel Create()
        {
            var viewModel = new RibbonButtonViewModel();
            // PopulateDataAsync returns an already completed task here, so calling it without
            // await still sets the defaults before the base disposables are registered and
            // Initialise runs.
            PopulateDataAsync(viewModel);
            RegisterBaseDisposables(viewModel);
            Initialise(viewModel);
            return viewModel;
        }
    }
}
