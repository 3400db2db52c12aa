/*
 * Builds the Remap Connection ribbon button. The button is enabled only while there is an active
 * connection, a non-null user and the add-in is enabled. PopulateDataAsync sets icons, texts and a
 * command that publishes a RemapConnectionMessage. InitialiseSubscriptions keeps IsEnabled in step
 * with the three inputs. Create populates the view model, registers the base disposables and then
 * initialises it.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.Integrations.Connection;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Excel.GUI.Interfaces;
using Dorrilia.Plugins.Excel.GUI.Messages;
using Dorrilia.Plugins.Excel.GUI.ViewModels;
using Dorrilia.Plugins.Excel.GUI.ViewModels.BaseClasses;
using ReactiveUI;

namespace Dorrilia.Plugins.Excel.GUI.Factories.Ribbon.Buttons
{
    public class RemapConnectionButtonViewModelFactory : RibbonButtonViewModelFactoryBase<RibbonButtonViewModel>
    {
        private readonly IRibbonIconProvider _iconProvider;
        private readonly IRibbonStringProvider _stringProvider;
        private readonly ISubject<User> _userStream;
        private readonly IReactiveMessageQueue _messageQueue;
        private readonly IScheduler _scheduler;
        private readonly IConnectionSheetTracker _connectionTracker;

        public RemapConnectionButtonViewModelFactory(IRibbonIconProvider iconProvider,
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
            // CombineLatest produces nothing until the active connection, the user stream and
            // IsAddinEnabled have each emitted once. Each later change recomputes IsEnabled on the
            // scheduler, so clearing any one of the three disables the button again.
            yield return _connectionTracker.ConnectionSheetTrackerViewModel.WhenAnyValue(i => i.ActiveConnection)
                .CombineLatest(_userStream, viewModel.WhenAnyValue(i => i.IsAddinEnabled),
                    (connection, user, isAddinEnabled) => (connection, user, isAddinEnabled))
                .ObserveOn(_scheduler)
                .Subscribe(result => viewModel.IsEnabled = result.connection != null && result.user != null && result.isAddinEnabled);
        }

        public override Task<bool> PopulateDataAsync(RibbonButtonViewModel viewModel)
        {
            viewModel.IsVisible = true;
            // Starts disabled so the button cannot be clicked before the combined stream has
            // confirmed all three conditions.
            viewModel.IsEnabled = false;
            viewModel.Icon32 = _iconProvider.RemapConnection_32;
            viewModel.Icon48 = _iconProvider.RemapConnection_48;
            viewModel.Icon64 = _iconProvider.RemapConnection_64;
            viewModel.Icon128 = _iconProvider.RemapConnection_128;
            // The message carries no data, so whoever handles it works out which connection to
            // remap.
            viewModel.Command = ReactiveCommand.Create(() => _messageQueue.Publish(new RemapConnectionMessage()));
            viewModel.Label = _stringProvider.Ribbon_RemapConnectionBtn;
            // Unlike the label, the screen tip uses its own string.
            viewModel.ScreenTip = _stringProvider.Ribbon_RemapConnectionBtn_ScreenTip;
            viewModel.SuperTip = _stringProvider.Ribbon_RemapConnectionBtn_ToolTip;
            return Task.FromResult(true);
        }

        public override RibbonButtonViewModel Create()
        {
            var viewModel = new RibbonButtonViewModel();
            PopulateDataAsync(viewModel);
            RegisterBaseDisposables(viewModel);
            Initialise(viewModel);
            return viewModel;
        }
    }
}
