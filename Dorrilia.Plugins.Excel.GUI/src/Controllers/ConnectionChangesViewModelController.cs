/*
 * Drives the view model of a connection's pending changes through messages on the shared queue.
 * Populating publishes a request to generate changes, and the view model's list stays bound to the
 * changes controller's cache for that connection. Submitting publishes a send-and-refresh message.
 * The matching completion message then clears the busy flag and, on success, asks the parent
 * window to hide the panel. UI-side work is observed on the injected scheduler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.Integrations.Common.UI.Controllers.BaseClasses;
using Dorrilia.Plugins.Excel.GUI.Interfaces;
using Dorrilia.Plugins.Excel.GUI.Interfaces.Controllers;
using Dorrilia.Plugins.Excel.GUI.Messages;
using Dorrilia.Plugins.Excel.GUI.ViewModels;
using DynamicData;
using ReactiveUI;

namespace Dorrilia.Plugins.Excel.GUI.Controllers
{
    /// <summary>
    /// Shows a connection's changes: binds the view model to the connection's change cache kept by the
    /// changes controller, and asks that controller to (re)generate the changes.
    /// </summary>
    public class ConnectionChangesViewModelController : ViewModelControllerBase<ConnectionChangesViewModel>, IConnectionChangesViewModelController
    {
        private readonly IChangesController _changesController;
        private readonly IReactiveMessageQueue _messageQueue;
        private readonly IScheduler _scheduler;

        public ConnectionChangesViewModelController(IChangesController changesController, IReactiveMessageQueue messageQueue, IScheduler scheduler)
        {
            _changesController = changesController ?? throw new ArgumentNullException(nameof(changesController));
            _messageQueue = messageQueue ?? throw new ArgumentNullException(nameof(messageQueue));
            _scheduler = scheduler ?? throw new ArgumentNullException(nameof(scheduler));
        }

        /// <summary>
        /// With a group ID, returns the Guids of every connection in that group. Otherwise it
        /// returns only the given connection ID.
        /// </summary>
        public IEnumerable<Guid> GetAllConnectionIds(Guid connectionId, Guid? connectionGroupId)
        {
            return connectionGroupId.HasValue
                ? _changesController.ConnectionGroupTracker.GetGroupedConnectionsById(connectionGroupId.Value).connections.Select(c => c.Guid)
                : new[] { connectionId };
        }

        protected override IEnumerable<IDisposable> InitialiseSubscriptions(ConnectionChangesViewModel viewModel)
        {
            // Name stays null when the tracker has no sheet for this connection.
            viewModel.Name = _changesController.ConnectionGroupTracker.TryGetSheetMetaData(viewModel.Id, out var sheet) ? sheet.SheetName : null;

            // Submit sends the changes of this connection (by its Guid); once the send succeeds the changes controller
            // clears its cache, so the list empties, and the panel closes. On failure it stays with each change's error.
            viewModel.SubmitChangesCommand = ReactiveCommand.Create(() =>
                {
                    viewModel.IsSubmittingChanges = true;
                    _messageQueue.Publish(new SendAndRefreshMessage(new[] { viewModel.Id }, viewModel.Changes.Select(c => c.Change).ToList()));
                },
                viewModel.WhenAny(vm => vm.Changes.Count, vm => vm.IsSubmittingChanges, (count, submitting) => count.Value > 0 && !submitting.Value),
                _scheduler);
            yield return viewModel.SubmitChangesCommand;

            // Completion messages for other connections are ignored. The busy flag is reset on
            // success and failure alike, which re-enables the command for a retry.
            yield return _messageQueue.MessageStream<SendAndRefreshCompleteMessage>()
                .ObserveOn(_scheduler)
                .Where(m => m.ConnectionIds.Contains(viewModel.Id))
                .Subscribe(m =>
                {
                    viewModel.IsSubmittingChanges = false;
                    if (m.Success)
                        _messageQueue.Publish(new HideChangesViewMessage(viewModel.Parent.ParentWindowGuid));
                });

            // Each change in the cache is applied to viewModel.Changes on the scheduler, so the
            // list follows whatever the changes controller adds or clears.
            yield return _changesController.GetSourceCache(viewModel.Id).cellValueChange
                .Connect()
                .ObserveOn(_scheduler)
                .Bind(viewModel.Changes)
                .Subscribe();
        }

        public override Task<bool> PopulateDataAsync(ConnectionChangesViewModel viewModel)
        {
            // Returns true at once. The generated changes arrive later through the cache binding,
            // not through this task.
            _messageQueue.Publish(new GenerateChangesMessage(new[] { viewModel.Id }));
            return Task.FromResult(true);
        }
    }
}
