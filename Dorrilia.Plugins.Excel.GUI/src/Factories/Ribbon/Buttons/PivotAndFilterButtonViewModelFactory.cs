/*
 * Builds the Pivot and Filter ribbon button, whose enabled state and texts follow the active
 * connection, the current user and the add-in's enabled flag. PopulateDataAsync sets pivot icons,
 * default texts and a command that publishes PivotAndFilterMessage(true). InitialiseSubscriptions
 * combines the three inputs, so the button is enabled only when all three allow it and is
 * relabelled as Preview when the active connection is a view. Create populates the view model,
 * then calls RegisterBaseDisposables and Initialise, in that order.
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
    public class PivotAndFilterButtonViewModelFactory : RibbonButtonViewModelFactoryBase<RibbonButtonViewModel>
    {
        private readonly IRibbonIconProvider _iconProvider;
        private readonly IRibbonStringProvider _stringProvider;
        private readonly IReactiveMessageQueue _messageQueue;
        private readonly IScheduler _scheduler;
        private readonly ISubject<User> _userStream;
        private readonly IConnectionSheetTracker _connectionTracker;

        public PivotAndFilterButtonViewModelFactory(IRibbonIconProvider iconProvider,
            IRibbonStringProvider stringProvider,
            ISubject<User> userStream,
            IReactiveMessageQueue messageQueue,
            IScheduler scheduler,
            IConnectionSheetTracker connectionTracker)
            : base(messageQueue, scheduler)
        {
            _iconProvider = iconProvider;
            _stringProvider = stringProvider;
            _messageQueue = messageQueue;
            _scheduler = scheduler;
            _userStream = userStream;
            _connectionTracker = connectionTracker;
        }

        protected override IEnumerable<IDisposable> InitialiseSubscriptions(RibbonButtonViewModel viewModel)
        {
            // CombineLatest emits only after each of the three sources has produced a value, and
            // until then the defaults from PopulateDataAsync stand. After that, any change
            // re-evaluates all the properties together on the scheduler.
            yield return _connectionTracker.ConnectionSheetTrackerViewModel.WhenAnyValue(i => i.ActiveConnection)
                .CombineLatest(_userStream, viewModel.WhenAnyValue(i => i.IsAddinEnabled),
                    (connection, user, isAddinEnabled) => (connection, user, isAddinEnabled))
                .ObserveOn(_scheduler)
                .Subscribe(result =>
                {
                    // For example, a signed-in user with an active connection but IsAddinEnabled
                    // false leaves the button disabled.
                    viewModel.IsEnabled = result.user != null && result.connection != null && result.isAddinEnabled;
                    // The exact type is compared, so only a ViewConnection itself counts, not a
                    // subclass of it. A null connection yields null here, which does not match, so
                    // the pivot texts are used.
                    var isView = result.connection?.GetType() == typeof(ViewConnection);
                    viewModel.Label = isView ? _stringProvider.Ribbon_Preview : _stringProvider.Ribbon_PivotAndFilter;
                    viewModel.ScreenTip = isView ? _stringProvider.Ribbon_Preview : _stringProvider.Ribbon_PivotAndFilter;
                    viewModel.SuperTip = isView ? _stringProvider.Ribbon_Preview_ToolTip : _stringProvider.Ribbon_PivotAndFilter_ToolTip;
                });
        }

        public override Task<bool> PopulateDataAsync(RibbonButtonViewModel viewModel)
        {
            viewModel.IsVisible = true;
            // Disabled until the combined stream confirms a user, a connection and an enabled
            // add-in.
            viewModel.IsEnabled = false;
            viewModel.Icon32 = _iconProvider.Pivot_32;
            viewModel.Icon48 = _iconProvider.Pivot_48;
            viewModel.Icon64 = _iconProvider.Pivot_64;
            viewModel.Icon128 = _iconProvider.Pivot_128;
            viewModel.Command = ReactiveCommand.Create(() => _messageQueue.Publish(new PivotAndFilterMessage(true)));
            viewModel.Label = _stringProvider.Ribbon_PivotAndFilter;
            viewModel.ScreenTip = _stringProvider.Ribbon_PivotAndFilter;
            viewModel.SuperTip = _stringProvider.Ribbon_PivotAndFilter_ToolTip;
            return Task.FromResult(true);
        }

        public override RibbonButtonViewModel Create()
        {
            var viewModel = new RibbonButtonViewModel();
            PopulateDataAsync(viewModel);
            // Runs between populating and initialising, so both steps act on a view model whose
            // command and texts are already set.
            RegisterBaseDisposables(viewModel);
            Initialise(viewModel);
            return viewModel;
        }
    }
}
