/*
 * Drives a changes panel for one workbook window. It tracks the active connection, keeps a
 * filtered list of per-connection change view models, and shows or hides the panel in response to
 * queued messages. InitialiseSubscriptions routes sheet-change, workbook-close and visibility
 * messages to OnActiveSheetChangedAsync, OnWorkbookClosed and PopulateDataAsync. It also ties the
 * selected connection to a filter predicate that decides which cached connections appear in
 * Connections. PopulateDataAsync fills ConnectionsCache from the connection changes controller,
 * guarded by a flag under a lock so passes do not overlap, and most view model updates and hide
 * messages are run through the UI scheduler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.Plugins.Excel.GUI.Extensions;
using Dorrilia.Plugins.Excel.GUI.Interfaces;
using Dorrilia.Plugins.Excel.GUI.Interfaces.Controllers;
using Dorrilia.Plugins.Excel.GUI.Messages;
using Dorrilia.Plugins.Excel.GUI.ViewModels;
using Dorrilia.Spreadsheet.Excel.Interfaces;
using Dorrilia.Integrations.Common.UI.Controllers.BaseClasses;
using Dorrilia.Integrations.Common.UI.Messages;
using DynamicData;
using ReactiveUI;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using Dorrilia.Plugins.Excel.GUI.Messages.BaseClasses;

namespace Dorrilia.Plugins.Excel.GUI.Controllers
{
    public class ChangesViewModelController : ViewModelControllerBase<ChangesViewModel>, IHasConnectionGroupTracker
    {
        private readonly IConnectionChangesViewModelController _connectionChangesViewModelController;
        private readonly IWindowTracker _windowTracker;
        private readonly IReactiveMessageQueue _messageQueue;
        private readonly IScheduler _scheduler;
        /// <summary>
        /// Starts each new connection view model's data load without waiting for it; the public
        /// constructor supplies one that hands the work to Task.Run.
        /// </summary>
        private readonly Action<Action> _taskFactory;

        public virtual IConnectionGroupTracker ConnectionGroupTracker { get; }

        /// <summary>
        /// Chains to the internal constructor with a thread-pool task factory, so connection data
        /// loads run off the calling thread.
        /// </summary>
        public ChangesViewModelController
        (IConnectionGroupTracker connectionSheetTracker,
            IWindowTracker windowTracker,
            IConnectionChangesViewModelController connectionChangesViewModelController,
            IReactiveMessageQueue messageQueue,
            IScheduler uiScheduler) : this(connectionSheetTracker, windowTracker,
            connectionChangesViewModelController, messageQueue, uiScheduler,
            o => { Task.Run(o); })
        {
            ConnectionGroupTracker = connectionSheetTracker ?? throw new ArgumentNullException(nameof(connectionSheetTracker));
            _windowTracker = windowTracker;
            _connectionChangesViewModelController = connectionChangesViewModelController ?? throw new ArgumentNullException(nameof(connectionChangesViewModelController));
            _messageQueue = messageQueue ?? throw new ArgumentNullException(nameof(messageQueue));
            _scheduler = uiScheduler ?? throw new ArgumentNullException(nameof(uiScheduler));
        }

        /// <summary>
        /// Takes the task factory as a parameter, so the way background loads are started can be
        /// replaced.
        /// </summary>
        internal ChangesViewModelController
        (IConnectionGroupTracker connectionSheetTracker,
            IWindowTracker windowTracker,
            IConnectionChangesViewModelController connectionChangesViewModelController,
            IReactiveMessageQueue messageQueue,
            IScheduler uiScheduler,
            Action<Action> taskFactory)
        {
            ConnectionGroupTracker = connectionSheetTracker ?? throw new ArgumentNullException(nameof(connectionSheetTracker));
            _windowTracker = windowTracker;
            _connectionChangesViewModelController = connectionChangesViewModelController ?? throw new ArgumentNullException(nameof(connectionChangesViewModelController));
            _messageQueue = messageQueue ?? throw new ArgumentNullException(nameof(messageQueue));
            _scheduler = uiScheduler ?? throw new ArgumentNullException(nameof(uiScheduler));
            _taskFactory = taskFactory;
        }

        protected override IEnumerable<IDisposable> InitialiseSubscriptions(ChangesViewModel viewModel)
        {
            // Seeds the group id from whatever connection is active when subscriptions start; it
            // is null when there is no active connection.
            viewModel.SelectedGroupId = ConnectionGroupTracker.ConnectionSheetTrackerViewModel.ActiveConnection?.GroupId;

            // Each new selection replaces the filter predicate, which narrows the bound
            // Connections list below.
            yield return viewModel.WhenAnyValue(vm => vm.SelectedConnectionChangesViewModel)
                .Subscribe(c => { UpdateConnectionFilter(viewModel, c); });

            // The cache is filtered by the latest predicate and bound to Connections on the UI
            // scheduler, so the bound list is only changed there.
            yield return viewModel.ConnectionsCache.Connect()
                .Filter(viewModel.GroupFilterPredicateStream)
                .ObserveOn(_scheduler)
                .Bind(viewModel.Connections)
                .Subscribe();

            // HasSiblings is true only when the filtered list holds two or more connections, for
            // example a group with two sheets.
            yield return viewModel
                .WhenAnyValue(vm => vm.Connections.Count)
                .ObserveOn(_scheduler)
                .Subscribe(c => viewModel.HasSiblings = c > 1);

            yield return _messageQueue.MessageStream<OnSheetChangedMessage>()
                .ObserveOn(_scheduler)
                .Subscribe(async m =>
                {
                    // Sheet changes in another window are ignored, so each window's panel reacts
                    // only while its window is active.
                    if (viewModel.ParentWindowGuid != _windowTracker.ActiveWindow)
                        return;

                    await OnActiveSheetChangedAsync(viewModel, m.ConnectionId, m.GroupConnectionId);
                });

            yield return _messageQueue.MessageStream<OnWorkbookClosedMessage>()
                .ObserveOn(_scheduler)
                .Subscribe(m => OnWorkbookClosed(viewModel, m.WindowId));

            // This stream is not moved to the scheduler; each view model change and publish below
            // is scheduled one by one instead.
            yield return _messageQueue.MessageStream<ControlVisibilityChangedMessage>()
                .Subscribe(m =>
                {
                    if (m.Id != viewModel.Id)
                        return;

                    _scheduler.Schedule(() => viewModel.IsVisible = m.IsVisible);
                    // On showing with an active connection the panel is repopulated; otherwise,
                    // both when hidden and when no connection is active, a hide message goes to
                    // the active window, if there is one.
                    if (m.IsVisible
                        && ConnectionGroupTracker.ConnectionSheetTrackerViewModel.ActiveConnection != null)
                    {
                        _scheduler.Schedule(async () => await PopulateDataAsync(viewModel,
                            ConnectionGroupTracker.ConnectionSheetTrackerViewModel.ActiveConnection.Guid,
                            ConnectionGroupTracker.ConnectionSheetTrackerViewModel.ActiveConnection.GroupId));
                    }
                    else
                    {
                        _scheduler.Schedule(() =>
                        {
                            if (_windowTracker.ActiveWindow.HasValue)
                                _messageQueue.Publish(new HideChangesViewMessage(_windowTracker.ActiveWindow.Value));
                        });
                    }
                });
        }

        /// <summary>
        /// Returns false when nothing is populated. A missing or read-only connection hides the
        /// panel and clears the selection. A connection from another group hides a visible panel. A
        /// hidden panel falls through and is repopulated even for a different group.
        /// </summary>
        internal virtual async Task<bool> OnActiveSheetChangedAsync(ChangesViewModel viewModel, Guid? connectionId,
            Guid? groupConnectionId)
        {
            // Short-circuiting means GetConnection is only called once connectionId has a value.
            if (connectionId == null ||
                !ConnectionGroupTracker.GetConnection(connectionId.Value)
                    .IsWritable)
            {
                _scheduler.Schedule(() =>
                {
                    if (viewModel.IsVisible)
                    {
                        _messageQueue.Publish(new HideChangesViewMessage(viewModel.ParentWindowGuid));
                    }

                    viewModel.SelectedConnectionChangesViewModel = null;
                });

                return false;
            }

            // Example: the selection belongs to group G1 and the sheet's group is G2 while the
            // panel is shown, so the panel is hidden and nothing is loaded.
            if (!IsSameConnectionGroup(viewModel.SelectedConnectionChangesViewModel, connectionId, groupConnectionId) &&
                viewModel.IsVisible)
            {
                _scheduler.Schedule(() =>
                {
                    _messageQueue.Publish(new HideChangesViewMessage(viewModel.ParentWindowGuid));
                });

                return false;
            }

            await PopulateDataAsync(viewModel, connectionId.Value, groupConnectionId);

            return true;
        }

        protected virtual bool IsSameConnectionGroup(
            ConnectionChangesViewModel selectedConnectionChangesViewModel, Guid? connectionId,
            Guid? connectionGroupId)
        {
            // A selection with no group id counts as the same group only for the same connection.
            // With nothing selected, any connection counts as the same group.
            if (selectedConnectionChangesViewModel?.GroupId != null)
            {
                // Example: the selected group G and an incoming group G give true; an incoming
                // null group gives false.
                return selectedConnectionChangesViewModel.GroupId == connectionGroupId;
            }

            return selectedConnectionChangesViewModel == null || selectedConnectionChangesViewModel.Id == connectionId;
        }

        /// <summary>
        /// Runs on the scheduler and only reacts when the closed window owns this panel: it hides
        /// the panel and drops the selection.
        /// </summary>
        internal virtual void OnWorkbookClosed(ChangesViewModel viewModel, Guid windowId)
        {
            _scheduler.Schedule(() =>
            {
                if (windowId != viewModel.ParentWindowGuid)
                    return;

                _messageQueue.Publish(new HideChangesViewMessage(viewModel.ParentWindowGuid));
                viewModel.SelectedConnectionChangesViewModel = null;
            });
        }

        /// <summary>
        /// A null selection, for example after clearing, leaves the previous predicate in place.
        /// Grouped connections show the whole group, and an ungrouped one shows only itself.
        /// </summary>
        internal virtual void UpdateConnectionFilter(ChangesViewModel viewModel, ConnectionChangesViewModel c)
        {
            if (c == null)
                return;
            if (c.GroupId != null)
            {
                viewModel.GroupFilterPredicateStream.OnNext(o => o.GroupId == c.GroupId);
            }
            else
            {
                viewModel.GroupFilterPredicateStream.OnNext(o => o.Id == c.Id);
            }
        }

        /// <summary>
        /// Uses the tracker's active connection and expects one to be set, since its Guid is read
        /// directly.
        /// </summary>
        public override async Task<bool> PopulateDataAsync(ChangesViewModel viewModel)
        {
            var ac = ConnectionGroupTracker.ConnectionSheetTrackerViewModel.ActiveConnection;
            return await PopulateDataAsync(viewModel, ac.Guid, ac.GroupId);
        }

        /// <summary>
        /// Returns false without work when a pass is already running. The body has no await, so it
        /// runs synchronously up to the return and leaves the flag cleared by the scheduled action.
        /// </summary>
        internal virtual async Task<bool> PopulateDataAsync(ChangesViewModel viewModel,
            Guid connectionId, Guid? connectionGroupId)
        {
            // The flag is checked and set under one lock, so two callers cannot both start a pass.
            lock (viewModel.GeneratingChangesLock)
            {
                if (viewModel.IsGeneratingChanges)
                    return false;
                viewModel.IsGeneratingChanges = true;
            }

            // Populate the relevant changes using the active connection id
            var vmsToInitialise = new List<ConnectionChangesViewModel>();
            foreach (var id in _connectionChangesViewModelController
                .GetAllConnectionIds(connectionId, connectionGroupId).ToList())
            {
                // Only ids not already cached get a new view model, so repeated calls for the same
                // group keep existing view models and their loaded data.
                if (!viewModel.ConnectionsCache.Lookup(id).HasValue)
                {
                    viewModel.ConnectionsCache.Edit(o =>
                    {
                        var connectionVm =
                            new ConnectionChangesViewModel(id, connectionGroupId, viewModel);

                        _connectionChangesViewModelController.Initialise(connectionVm);

                        // Loading is started before the view model is added to the cache, and its
                        // completion is not awaited here.
                        _taskFactory(async () =>
                            await _connectionChangesViewModelController.PopulateDataAsync(connectionVm));

                        o.AddOrUpdate(connectionVm);
                        vmsToInitialise.Add(connectionVm);
                    });
                }
            }

            // The selection is null when the cache has no entry for connectionId, for example when
            // the controller did not return that id.
            var selectedConnection = viewModel.ConnectionsCache.Lookup(connectionId).HasValue
                ? viewModel.ConnectionsCache.Lookup(connectionId).Value
                : null;
            viewModel.SelectedConnectionChangesViewModel = selectedConnection;

            // The selection is set again on the UI scheduler, and the generating flag is only
            // cleared then. Until that action runs, further populate calls return false.
            _scheduler.Schedule(async () =>
            {
                viewModel.SelectedConnectionChangesViewModel = selectedConnection;
                lock (viewModel.GeneratingChangesLock)
                {
                    viewModel.IsGeneratingChanges = false;
                }
            });

            return true;
        }
    }
}
