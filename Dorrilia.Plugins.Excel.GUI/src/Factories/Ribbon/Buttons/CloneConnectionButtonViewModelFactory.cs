/*
 * Builds the ribbon button that asks for the active connection to be cloned. PopulateDataAsync
 * sets the fixed icons and text, starts the button disabled, and gives it a command that publishes
 * a CloneConnectionMessage on the message queue. InitialiseSubscriptions then keeps IsEnabled in
 * step with the tracker's active connection, the signed-in user and the add-in's enabled flag.
 * Create runs these steps in that order, so the defaults are in place before any subscription can
 * change them.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Excel.GUI.Interfaces;
using Dorrilia.Plugins.Excel.GUI.Messages;
using Dorrilia.Plugins.Excel.GUI.ViewModels;
using Dorrilia.Plugins.Excel.GUI.ViewModels.BaseClasses;
using ReactiveUI;

namespace Dorrilia.Plugins.Excel.GUI.Factories.Ribbon.Buttons
{
    public class CloneConnectionButtonViewModelFactory : RibbonButtonViewModelFactoryBase<RibbonButtonViewModel>
    {
        private readonly IRibbonIconProvider _iconProvider;
        private readonly IRibbonStringProvider _stringProvider;
        /// <summary>
        /// A null user counts as signed out in the enabling rule below.
        /// </summary>
        private readonly ISubject<User> _userStream;
        private readonly IReactiveMessageQueue _messageQueue;
        private readonly IScheduler _scheduler;
        private readonly IConnectionSheetTracker _connectionTracker;

        public CloneConnectionButtonViewModelFactory(IRibbonIconProvider iconProvider,
            IRibbonStringProvider stringProvider,
            ISubject<User> userStream,
            IReactiveMessageQueue messageQueue,
            IScheduler scheduler,
            IConnectionSheetTracker connectionTracker) : base(messageQueue, scheduler)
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
            // CombineLatest emits only after all three sources have produced a value. WhenAnyValue
            // supplies the current connection and add-in flag straight away, so the button stays
            // disabled, as PopulateDataAsync left it, until the user stream emits at least once.
            yield return _connectionTracker
                .ConnectionSheetTrackerViewModel
                .WhenAnyValue(t => t.ActiveConnection)
                .CombineLatest(
                    _userStream,
                    viewModel.WhenAnyValue(x => x.IsAddinEnabled),
                    (connection, user, isAddinEnabled) => (connection, user, isAddinEnabled))
                .ObserveOn(_scheduler)
                .Subscribe(result =>
                {
                    // Comparing the null-propagated flag with false rules out two cases at once.
                    // No active connection gives null, which is not false, and a multi-sheet
                    // connection gives true. Only a single-sheet connection, with a signed-in user
                    // and the add-in enabled, turns the button on.
                    viewModel.IsEnabled = result.connection?.IsMultiSheet == false && result.user != null && result.isAddinEnabled;
                });
        }

        public override Task<bool> PopulateDataAsync(RibbonButtonViewModel viewModel)
        {
            viewModel.IsVisible = true;
            viewModel.IsEnabled = false;
            viewModel.Icon32 = _iconProvider.Clone_32;
            viewModel.Icon48 = _iconProvider.Clone_48;
            viewModel.Icon64 = _iconProvider.Clone_64;
            viewModel.Icon128 = _iconProvider.Clone_128;

            // Clicking only publishes the message; the cloning is done by whatever listens for it
            // on the queue.
            viewModel.Command = ReactiveCommand.Create(() => _messageQueue.Publish(new CloneConnectionMessage()));

            viewModel.Label = _stringProvider.Ribbon_CloneConnection;
            viewModel.ScreenTip = _stringProvider.Ribbon_CloneConnection_ToolTipTitle;
            viewModel.SuperTip = _stringProvider.Ribbon_CloneConnection_ToolTip;

            return Task.FromResult(true);
        }

        public override RibbonButtonViewModel Create()
        {
            var cloneConnectionButtonViewModel = new RibbonButtonViewModel();

            // The returned task is already complete, so it is not awaited before the subscriptions
            // are registered.
            PopulateDataAsync(cloneConnectionButtonViewModel);

            RegisterBaseDisposables(cloneConnectionButtonViewModel);
            Initialise(cloneConnectionButtonViewModel);

            return cloneConnectionButtonViewModel;
        }
    }
}
