/*
 * Tracks, per connection, the cell value changes still waiting to be written back, and loads
 * per-line-item label lists that serve as choices when editing those changes. Changes are found by
 * reading each connection's sheet and comparing it with the connection. Each change becomes a view
 * model in that connection's cache. A change tied to a line item also gets a searchable list whose
 * labels load in the background. Subscriptions set up in the constructor clear the caches after a
 * successful send-and-refresh or a connection refresh, and after a write-back error they re-mark
 * cached changes with errors, warnings and the latest values.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Dorrilia.CoreLib.Hashing;
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.CoreLib.Maths2d;
using Dorrilia.Integrations.Common.UI.Interfaces;
using Dorrilia.Integrations.Common.UI.Interfaces.Messages.DialogMessages;
using Dorrilia.Integrations.Common.UI.Messages;
using Dorrilia.Integrations.Common.UI.Messages.DialogMessages;
using Dorrilia.Integrations.Common.UI.ViewModels;
using Dorrilia.Integrations.Excel.Common.Models;
using Dorrilia.Plugins.Business.Connections;
using Dorrilia.Plugins.Business.Interfaces;
using Dorrilia.Plugins.Business.Messages;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Data.Repositories;
using Dorrilia.Plugins.Excel.GUI.Interfaces.Controllers;
using Dorrilia.Plugins.Excel.GUI.Messages;
using Dorrilia.Plugins.Excel.GUI.Models;
using Dorrilia.Plugins.Excel.GUI.ViewModels;
using Dorrilia.Spreadsheet.Repository;
using Dorrilia.Integrations.Common.UI.Controllers;
using DynamicData;
using ReactiveUI;
using RestSharp.Extensions;

namespace Dorrilia.Plugins.Excel.GUI.Controllers
{
    public class WritableChangesController : IWritableChangesController
    {
        private readonly IConnectionGroupTracker _connectionTracker;
        private readonly ILineItemDimensionMemberRepository _lineItemDimensionMemberRepository;

        private readonly IReactiveMessageQueue _messageQueue;
        private readonly IScheduler _scheduler;
        /// <summary>
        /// One provider instance supplies the validation text for every searchable list this
        /// controller builds.
        /// </summary>
        private readonly ISharedStringProvider _sharedStringProvider = new StringProvider();
        private readonly ISheetRepository _sheetRepository;
        private readonly ISheetValuesComparer _sheetValuesComparer;
        /// <summary>
        /// Keyed by line item id only, so a later request that differs in workspace, model, module
        /// or showAll reuses the first entry. Each entry holds the task filling the cache and the
        /// cache itself; the whole map is emptied after refreshes so the next request reloads the
        /// labels.
        /// </summary>
        private readonly ConcurrentDictionary<long, (Task Loading, SourceCache<string, int> SourceCache)> _listCaches = new ConcurrentDictionary<long, (Task Loading, SourceCache<string, int> SourceCache)>();

        /// <summary>
        /// A collection of cell changes ordered by connection and then mapped by dimension members
        /// </summary>
        protected ConcurrentDictionary<Guid, SourceCache<CellValueChangeViewModel, int>> ConnectionChangesCache { get; } =
            new ConcurrentDictionary<Guid, SourceCache<CellValueChangeViewModel, int>>();
        
        /// <summary>
        /// Every dependency is required. The message subscriptions made here are never disposed in
        /// this class and drive all cache clearing and error marking.
        /// </summary>
        public WritableChangesController(ISheetRepository sheetRepository,
            ISheetValuesComparer sheetValuesComparer,
            IConnectionGroupTracker connectionTracker,
            ILineItemDimensionMemberRepository lineItemDimensionMemberRepository,
            IScheduler scheduler,
            IReactiveMessageQueue messageQueue)
        {
            _sheetRepository = sheetRepository ?? throw new ArgumentNullException(nameof(sheetRepository));
            _sheetValuesComparer = sheetValuesComparer ?? throw new ArgumentNullException(nameof(_sheetValuesComparer));
            _connectionTracker = connectionTracker ?? throw new ArgumentNullException(nameof(_connectionTracker));
            _lineItemDimensionMemberRepository = lineItemDimensionMemberRepository ?? throw new ArgumentNullException(nameof(lineItemDimensionMemberRepository));
            _scheduler = scheduler ?? throw new ArgumentNullException(nameof(_scheduler));
            _messageQueue = messageQueue ?? throw new ArgumentNullException(nameof(messageQueue));

            // Prefetches the labels on a pool thread, so a later list for the same line item finds
            // its cache already loading or loaded.
            _messageQueue.MessageStream<RequestLineItemDimensionMembersMessage>().Subscribe(m =>
            {
                Task.Run(async () =>
                {
                    GetListSourceCache(m.WorkspaceId, m.ModelId, m.ModuleId, m.LineItemId, m.ShowAll);
                });
            });

            // Acts only on success. GetSourceCache creates an empty cache for any reported
            // connection that has none, and every list cache is dropped, not just those of the
            // reported connections.
            _messageQueue.MessageStream<SendAndRefreshCompleteMessage>().ObserveOn(_scheduler).Subscribe(m =>
            {
                if (!m.Success) return;
                // Clear store if operation performed successfully
                Parallel.ForEach(m.ConnectionIds, g => GetSourceCache(g).Clear());
                _listCaches.Clear();
            });

            _messageQueue.MessageStream<OnConnectionRefreshedMessage>().ObserveOn(_scheduler).Subscribe(m =>
            {
                // Unlike the success handler, this returns early for a connection without a change
                // cache, so no cache is created and the list caches are left intact in that case.
                if (!ConnectionChangesCache.ContainsKey(m.ConnectionId)) return;
                GetSourceCache(m.ConnectionId).Clear();
                _listCaches.Clear();
            });

            _messageQueue.MessageStream<SendAndRefreshErrorMessage>().ObserveOn(_scheduler).Subscribe(m =>
            {
                // Both the write-back exception and the new values are needed; without either, the
                // cached changes keep their current state.
                if (m.WriteBackException == null || !m.NewValues.HasValue) return;
                var connectionId = m.NewValues.Value.connectionId;

                // Cell errors are keyed by the hash of their dimension members so they can be
                // matched against each change's DimensionMembersIds. ToDictionary throws if two
                // errors share a key.
                var errorDictionary = m.WriteBackException.CellErrors
                    .ToDictionary(e => new SeedFactorHash<long>(e.DimensionMembers), e => e);

                GetSourceCache(connectionId).Edit(o =>
                {
                    // The items are snapshotted with ToList before the loop, because AddOrUpdate
                    // writes into the same cache being enumerated.
                    foreach (var c in o.Items.ToList())
                    {
                        o.AddOrUpdate(UpdateCacheValue(c, m.NewValues.Value.latestValues, errorDictionary));
                    }
                });
            });
        }

        /// <summary>
        /// The cache key is the view model's own hash code, so two changes with equal hashes share
        /// one slot. GetOrAdd keeps a single cache per connection id.
        /// </summary>
        public virtual SourceCache<CellValueChangeViewModel, int> GetSourceCache(Guid connectionId)
        {
            return ConnectionChangesCache.GetOrAdd(connectionId, g => new SourceCache<CellValueChangeViewModel, int>(c => c.GetHashCode()));
        }

        /// <summary>
        /// The selection is lazy: caches for the group's connections are fetched or created only
        /// when the result is enumerated.
        /// </summary>
        public IEnumerable<SourceCache<CellValueChangeViewModel, int>> GetSourceCaches(Guid groupId)
        {
            return _connectionTracker.GetGroupedConnectionsById(groupId).connections
                .Select(g => GetSourceCache(g.ID));
        }

        /// <summary>
        /// Publishes a progress dialog, fills the connection caches, waits for the list loads, then
        /// shows the result count. Any exception from generation, including the AggregateException
        /// built for failed connections, puts the dialog into its error state and makes the method
        /// return false.
        /// </summary>
        public virtual async Task<bool> GenerateWriteBackChangesWithDialogAsync(IEnumerable<Guid> connectionIds)
        {
            var showDialogMessage = new ShowProgressDialogMessage(Guid.NewGuid(), true);
            showDialogMessage.CurrentTitle.OnNext(UIStrings.SendAndRefreshProgressDlg_Finding);

            _messageQueue.Publish(showDialogMessage);

            try
            {
                var (loadingTasks, resultCount) = await GenerateWriteBackChanges(connectionIds).ConfigureAwait(true);
                // Null tasks are filtered out. HandleSuccess runs as a continuation once every
                // load has completed, and a plain ContinueWith runs whether the loads succeeded or
                // faulted.
                await Task.WhenAll(loadingTasks.Where(t => t != null)).ContinueWith(t =>
                {
                    HandleSuccess(showDialogMessage, resultCount);
                });
            }
            catch (Exception)
            {
                HandleErrorGettingChanges(showDialogMessage);
                return false;
            }

            return true;
        }

        /// <summary>
        /// With resultCount 1 the status uses the singular word, with 3 the plural, and with 0 the
        /// no-changes text.
        /// </summary>
        internal virtual void HandleSuccess(ShowProgressDialogMessage showDialogMessage, int resultCount)
        {
            showDialogMessage.CurrentStatus.OnNext(resultCount > 0
                ? string.Format(UIStrings.SendAndRefreshProgressDlg_FoundChanges, resultCount,
                    resultCount == 1 ? UIStrings.SendAndRefreshDlg_SingularChange : UIStrings.SendAndRefreshDlg_PluralChange)
                : UIStrings.SendAndRefreshProgressDlg_NoChangesFound);
            // Switches the bar from indeterminate to a full determinate bar, marking the search as
            // finished.
            showDialogMessage.IndeterminateOptions.IsIndeterminate.OnNext(false);
            showDialogMessage.DeterminateOptions.PercentageProgress.OnNext(100);

            var closeCommandOptions = new CommandOptions();

            closeCommandOptions.CommandText.OnNext(UIStrings.SendAndRefreshProgressDlg_CloseBtn);
            // Closing refers to the dialog by its Guid, so only this dialog is closed.
            closeCommandOptions.CommandAction = () =>
            {
                _messageQueue.PublishStateful(new CloseMessageDialogMessage(showDialogMessage.Guid));
            };

            showDialogMessage.Commands.AddOrUpdate(closeCommandOptions);
        }

        internal virtual void HandleErrorGettingChanges(ShowProgressDialogMessage showDialogMessage)
        {
            showDialogMessage.CurrentStatus.OnNext(UIStrings.SendAndRefreshProgressDlg_ErrorFindingChanges);
            showDialogMessage.IndeterminateOptions.IsIndeterminate.OnNext(false);
            showDialogMessage.DeterminateOptions.PercentageProgress.OnNext(100);

            var closeCommandOptions = new CommandOptions();
            showDialogMessage.CurrentStatus.OnNext(UIStrings.SendAndRefreshProgressDlg_ErrorFindingChanges);
            closeCommandOptions.CommandText.OnNext(UIStrings.SendAndRefreshProgressDlg_CloseBtn);
            // Unlike the success path, closing also hides the cell value changes view.
            closeCommandOptions.CommandAction = () =>
            {
                _messageQueue.PublishStateful(new CloseMessageDialogMessage(showDialogMessage.Guid));
                _messageQueue.Publish(new HideCellValueChangesViewMessage());
            };

            showDialogMessage.Commands.AddOrUpdate(closeCommandOptions);
        }

        /// <summary>
        /// Each connection is handled on its own. A failing connection has its cache cleared and
        /// its exception collected while the loop continues. For example, with three connections
        /// where the second throws, the first and third caches are filled, the second is emptied,
        /// and an AggregateException with one inner exception is thrown, discarding the count and
        /// tasks.
        /// </summary>
        internal virtual async Task<(List<Task> loadingTasks, int resultCount)> GenerateWriteBackChanges(IEnumerable<Guid> connectionIds)
        {
            var resultCount = 0;
            var exceptions = new List<Exception>();
            var loadingTasks = new List<Task>();

            foreach (var connectionId in connectionIds)
            {
                try
                {
                    var changeSet = await GenerateWriteBackChanges(connectionId).ConfigureAwait(true);

                    // The edit clears the cache before adding, so the cache holds exactly this
                    // comparison's changes.
                    GetSourceCache(changeSet.connectionId).Edit(o =>
                    {
                        o.Clear();
                        foreach (var change in changeSet.values)
                        {
                            // Only changes with a line item get a searchable list and a loading
                            // task; the rest are added as plain view models.
                            var (changeViewModel, loadingTask) = change.LineItemId.HasValue ? CreateSearchableListViewModel(changeSet.connectionId, new CellValueChangeViewModel(change)) : (new CellValueChangeViewModel(change), null);
                            if (loadingTask != null)
                                loadingTasks.Add(loadingTask);
                            o.AddOrUpdate(changeViewModel);
                        }
                    });

                    // Counts the comparison's values rather than cache entries, so changes whose
                    // hashes collide still add to the count.
                    resultCount += changeSet.values.Count();
                }
                catch (Exception e)
                {
                    GetSourceCache(connectionId).Edit(o => o.Clear());
                    exceptions.Add(e);
                }
            }

            return exceptions.Any() ? throw new AggregateException(exceptions) : (loadingTasks, resultCount);
        }

        /// <summary>
        /// Throws ArgumentException when the tracker knows no sheet for the connection; otherwise
        /// reads the sheet and compares it with the connection.
        /// </summary>
        internal virtual async Task<(Guid connectionId, IEnumerable<CellValueChange> values)> GenerateWriteBackChanges(Guid connectionId)
        {
            if (!_connectionTracker.TryGetSheetId(connectionId, out var sheetId))
                throw new ArgumentException(@"No Sheet Found for connection", nameof(connectionId));

            var sheet = await _sheetRepository.Read(sheetId);
            var connection = _connectionTracker.GetConnection(connectionId);
            var result = (await _sheetValuesComparer.CompareAsync(sheet, connection));

            return (connectionId, result.Values);
        }

        /// <summary>
        /// Marks errors first, then reconciles with the latest values. Missing from latestValues:
        /// disabled. Latest equal to NewValue: disabled. Latest different, for example 5 in the
        /// workspace against a new value of 7: OldValue becomes 5, Position is taken from latest,
        /// and the change stays active.
        /// </summary>
        internal virtual CellValueChangeViewModel UpdateCacheValue(CellValueChangeViewModel cellValueChange, IDictionary<SeedFactorHash<long>, (ImmutableVector Position, byte ValueType, object Value)> latestValues,
            Dictionary<SeedFactorHash<long>, CellError> errorCodeDictionary = null)
        {
            //update the errors and warnings
            UpdateErrorWarningStatus(cellValueChange, errorCodeDictionary);

            if (latestValues.ContainsKey(cellValueChange.Change.DimensionMembersIds))
            {
                var latest = latestValues[cellValueChange.Change.DimensionMembersIds];
                if (!_sheetValuesComparer.AreEqual(latest.Value, cellValueChange.NewValue))
                {
                    cellValueChange.OldValue = latest.Value;
                    cellValueChange.Position = latest.Position;
                }
                else
                {
                    //Cell has been written to valid value by another client. disable
                    cellValueChange.IsDisabled = true;
                }
            }
            else
            {
                cellValueChange.IsDisabled = true;
            }

            return cellValueChange;
        }

        internal virtual void UpdateErrorWarningStatus(CellValueChangeViewModel cellValueChange, Dictionary<SeedFactorHash<long>, CellError> errorCodeDictionary)
        {
            // With no dictionary, as when it is left at its null default, the error and warning
            // fields are left untouched.
            if (errorCodeDictionary == null) return;

            if (errorCodeDictionary.TryGetValue(cellValueChange.Change.DimensionMembersIds, out var error))
            {
                SetErrorWarningStatus(cellValueChange, error);
            }
            else
            {
                ClearErrorWarningStatus(cellValueChange);
            }
        }

        internal virtual void SetErrorWarningStatus(CellValueChangeViewModel cellValueChange, CellError error)
        {
            cellValueChange.ErrorCode = error.Code;

            // Only the already-defined code counts as a warning; every other code is an error. The
            // two flags are kept mutually exclusive, and the message is the enum name passed
            // through RestSharp's AddSpaces.
            if (error.Code == CellMutationErrorCode.CELL_VALUE_ALREADY_DEFINED_WARNING)
            {
                cellValueChange.HasWarning = true;
                cellValueChange.WarningMessage = error.Code.ToString().AddSpaces();
                //reset the error properties in case the sytem had to make multiple writebacks and needed to re-add.
                cellValueChange.HasError = false;
                cellValueChange.ErrorMessage = string.Empty;
            }
            else
            {
                cellValueChange.HasError = true;
                cellValueChange.ErrorMessage = error.Code.ToString().AddSpaces();
                //reset the warning properties in case the sytem had to make multiple writebacks and needed to re-add.
                cellValueChange.HasWarning = false;
                cellValueChange.WarningMessage = string.Empty;
            }
        }

        internal virtual void ClearErrorWarningStatus(CellValueChangeViewModel cellValueChange)
        {
            cellValueChange.ErrorCode = null;
            cellValueChange.HasWarning = false;
            cellValueChange.WarningMessage = string.Empty;
            cellValueChange.HasError = false;
            cellValueChange.ErrorMessage = string.Empty;
        }

        /// <summary>
        /// Returns the change at once. Its list is attached later by the continuation, and a change
        /// without a line item comes back with a default task.
        /// </summary>
        internal virtual (CellValueChangeViewModel changeViewModel, Task loadingTask) CreateSearchableListViewModel(Guid connectionId, CellValueChangeViewModel change)
        {
            if (!change.Change.LineItemId.HasValue)
                return (change, default);

            var listViewModel = new SearchableListViewModel<string>()
            {
                AllowNulls = false
            };

            var loadingTask = Task.Run(async () =>
            {
                var connection = _connectionTracker.GetConnection(connectionId);
                // lineItem is null when no match is found or the match is not a LineItem; showAll
                // is then passed as null.
                var lineItem = connection.LineItemsAsDimension.dimension.FirstOrDefault(y => y.ID == change.Change.LineItemId) as LineItem;
                // The label cache is shared by every change on the same line item.
                var (task, cache) = GetListSourceCache(connection, change.Change.LineItemId.Value, lineItem?.Format.ShowAll);
                var listViewModelController = new SearchableStringListViewModelController(_scheduler, _sharedStringProvider, () => cache);
                // The cache is awaited before Initialise so the controller starts from loaded
                // labels.
                await task;

                listViewModelController.Initialise(listViewModel);

                // WhenAnyValue emits the current value on subscription; Skip(1) drops it so only
                // later selections overwrite NewValue.
                listViewModel
                    .WhenAnyValue(s => s.SelectedItem)
                    .Skip(1)
                    .ObserveOn(_scheduler)
                    .Subscribe(s => change.NewValue = s);

                // In ReactiveUI, exceptions left unobserved on ThrownExceptions go to the default
                // exception handler; this subscription observes them and discards them.
                listViewModel
                    .ThrownExceptions
                    .Subscribe(o => { return; });

                // Validation messages for SelectedItem are joined with new lines into the change's
                // error fields; no messages clear them.
                listViewModel
                    .WhenAny(s => s.SelectedItem, o => o.Sender)
                    .ObserveOn(_scheduler)
                    .Subscribe(o =>
                    {
                        var errors = o.GetErrors("SelectedItem")?.Cast<IValidationResult>()
                            .Select(v => v.Message).ToList();
                        if (errors != null && errors.Any())
                        {
                            change.ErrorMessage = string.Join(Environment.NewLine, errors);
                            change.HasError = true;
                        }
                        else
                        {
                            change.ErrorMessage = string.Empty;
                            change.HasError = false;
                        }
                    });
            });

            // After the load completes, whatever its outcome, the list is attached and seeded with
            // NewValue as a string. If that changes the selection, the subscription above writes
            // it back to NewValue as a string.
            loadingTask.ContinueWith(t =>
            {
                change.SearchableItemList = listViewModel;
                listViewModel.SelectedItem = change.NewValue?.ToString();
            });

            return (change, loadingTask);
        }

        /// <summary>
        /// Takes the workspace, model and module ids from the connection.
        /// </summary>
        private (Task loadingTask, SourceCache<string, int> cache) GetListSourceCache(DorriliaConnection connection, long lineItemId, bool? showAll = null)
        {
            return GetListSourceCache(connection.WorkspaceID, connection.ModelID, connection.ModuleID, lineItemId, showAll);
        }

        /// <summary>
        /// The first call for a line item starts the load; later calls get the same task and cache
        /// until the map is cleared.
        /// </summary>
        private (Task loadingTask, SourceCache<string, int> cache) GetListSourceCache(Guid workspaceId, Guid modelId, long moduleId, long lineItemId, bool? showAll = null)
        {
            return _listCaches.GetOrAdd(lineItemId, l =>
            {
                var newCache = new SourceCache<string, int>(s => s.GetHashCode());
                return (Task.Run(() => GenerateListItems(newCache)), newCache);
            });

            // Replaces the cache contents with the dimension member labels from the repository.
            async Task GenerateListItems(object c)
            {
                var dimensionMembers = (await _lineItemDimensionMemberRepository
                        .GetDimensionMembersByLineItemIdAsync(workspaceId, modelId, moduleId, lineItemId, showAll)
                        .ConfigureAwait(false))
                    .ToEnumerable();

                (c as SourceCache<string, int>)?.Edit(o =>
                {
                    o.Clear();
                    // Labels are keyed by their hash, so identical labels appear once.
                    o.AddOrUpdate(dimensionMembers.Select(d => d.Label));
                });
            }
        }

        #region Nested type: StringProvider

        /// <summary>
        /// Supplies the fixed validation message shown when the selection is not an item from the
        /// list.
        /// </summary>
        private class StringProvider : ISharedStringProvider
        {
            public string PleaseSelectAValidItemFromTheList => "Please select a valid item from the list";
        }

        #endregion
    }
}
