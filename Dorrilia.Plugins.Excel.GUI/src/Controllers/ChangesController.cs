/*
 * Keeps, per spreadsheet connection, a live cache of cell value change view models listing the
 * edits waiting to be written back, and drives the progress dialog while those changes are found.
 * A GenerateChangesMessage leads to a comparison of each connection's stored sheet with the
 * connection; for a grouped, multi-sheet, writable connection a connection sync runs first. Each
 * difference becomes a view model posted to that connection's cache on the UI scheduler. Changes
 * tied to a line item also get a searchable dropdown, fed by a per-line-item label cache that is
 * loaded once and shared by every change for that line item. Later messages either clear the
 * caches after a successful send or refresh, or re-mark each cached change with its error and
 * current value after a failed write-back.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Dorrilia.Plugins.Business.Messages;
using Dorrilia.Plugins.Business.Interfaces;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Data.Repositories;
using Dorrilia.Plugins.Excel.GUI.Interfaces;
using Dorrilia.Plugins.Excel.GUI.Interfaces.Controllers;
using Dorrilia.Plugins.Excel.GUI.Messages;
using Dorrilia.Spreadsheet.Excel.Interfaces;
using Dorrilia.Spreadsheet.Models;
using Dorrilia.Plugins.Excel.GUI.ViewModels;
using Dorrilia.CoreLib.Hashing;
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.CoreLib.Maths2d;
using Dorrilia.Integrations.Common.UI;
using Dorrilia.Integrations.Common.UI.Interfaces;
using Dorrilia.Integrations.Common.UI.Messages;
using Dorrilia.Integrations.Common.UI.Messages.DialogMessages;
using Dorrilia.Integrations.Common.UI.Models;
using Dorrilia.Integrations.Common.UI.ViewModels;
using Dorrilia.Integrations.Connection;
using Dorrilia.Spreadsheet.Repository;
using DynamicData;
using RestSharp.Extensions;
using System.Reactive.Concurrency;
using ReactiveUI;
using SearchableStringListViewModel =
    Dorrilia.Integrations.Common.UI.ViewModels.SearchableListViewModel<string, int>;
using SyncConnectionsMessage = Dorrilia.Plugins.Excel.GUI.Messages.SyncConnectionsMessage;

namespace Dorrilia.Plugins.Excel.GUI.Controllers
{
    public class ChangesController : IChangesController, IHasConnectionGroupTracker
    {
        /// <summary>
        /// The factory is called on every label load, so each load works with the repository
        /// instance that call returns.
        /// </summary>
        private readonly Func<ILineItemDimensionMemberRepository> _lineItemDimensionMemberRepositoryFactory;
        private readonly ISearchableStringListViewModelFactory _searchableStringListViewModelFactory;
        private readonly ICellValueChangeViewModelFactory _cellValueChangeViewModelFactory;
        private readonly IReactiveMessageQueue _messageQueue;
        private readonly IScheduler _scheduler;
        private readonly ISheetRepository _sheetRepository;
        private readonly ISheetValuesComparer _sheetValuesComparer;
        private readonly IWindowTracker _windowTracker;

        /// <summary>
        /// Keyed by line item id only, so every connection and every change that uses the same line
        /// item shares one label cache, along with the task that fills it.
        /// </summary>
        private readonly ConcurrentDictionary<long, (Task loadCache, SourceCache<string, int> listItems)> _listCaches 
            = new ConcurrentDictionary<long, (Task loadCache, SourceCache<string, int> listItems)>();
        /// <summary>
        /// Per connection: the requiresRefresh flag and the change cache. The flag starts true when
        /// an entry is created. It is set to false after a failed write-back, and while it is false
        /// for any requested connection, GenerateWriteBackChangesWithDialogAsync returns without
        /// doing anything.
        /// </summary>
        protected ConcurrentDictionary<Guid, (bool requiresRefresh, SourceCache<CellValueChangeViewModel, int>
            cellValueChange)> ConnectionChangesCache { get; } = new ConcurrentDictionary<Guid, (bool requiresRefresh
                , SourceCache<CellValueChangeViewModel, int> cellValueChange)>();

        private readonly ISharedStringProvider _sharedStringProvider = new SharedStringProvider();
        
        /// <summary>
        /// Resolves connection ids to connections, sheet ids and connection groups for every lookup
        /// in this class.
        /// </summary>
        public IConnectionGroupTracker ConnectionGroupTracker { get; }
        
        /// <summary>
        /// The two view model factories are stored without a null check; every other dependency
        /// throws ArgumentNullException when null.
        /// </summary>
        public ChangesController(ISheetRepository sheetRepository, ISheetValuesComparer sheetValuesComparer
            , IConnectionGroupTracker connectionTracker, IWindowTracker windowTracker
            , Func<ILineItemDimensionMemberRepository> lineItemDimensionMemberRepositoryFactory
            , ISearchableStringListViewModelFactory searchableStringListViewModelFactory
            , ICellValueChangeViewModelFactory cellValueChangeViewModelFactory, IScheduler scheduler,
            IReactiveMessageQueue messageQueue)
        {
            _sheetRepository = sheetRepository ?? throw new ArgumentNullException(nameof(sheetRepository));
            _sheetValuesComparer =
                sheetValuesComparer ?? throw new ArgumentNullException(nameof(_sheetValuesComparer));
            ConnectionGroupTracker = connectionTracker ?? throw new ArgumentNullException(nameof(ConnectionGroupTracker));
            _windowTracker = windowTracker ?? throw new ArgumentNullException(nameof(windowTracker));
            _lineItemDimensionMemberRepositoryFactory = 
                lineItemDimensionMemberRepositoryFactory ?? throw new ArgumentNullException(nameof(lineItemDimensionMemberRepositoryFactory));
            _searchableStringListViewModelFactory = searchableStringListViewModelFactory;
            _cellValueChangeViewModelFactory = cellValueChangeViewModelFactory;
            _scheduler = scheduler ?? throw new ArgumentNullException(nameof(_scheduler));
            _messageQueue = messageQueue ?? throw new ArgumentNullException(nameof(messageQueue));

            // Starts loading the label cache for the requested line item in the background, so
            // later dropdowns for that line item find it already filling; the returned entry is
            // not awaited here.
            _messageQueue.MessageStream<RequestLineItemDimensionMembersMessage>().Subscribe(m =>
            {
                Task.Run(async () =>
                {
                    var members = GetListSourceCache(m.WorkspaceId, m.ModelId, m.ModuleId, m.LineItemId, m.ShowAll);
                });
            });
            
            
            // ObserveOn moves the work onto the UI scheduler, because the dialog and change caches
            // are updated from there.
            _messageQueue.MessageStream<GenerateChangesMessage>().ObserveOn(_scheduler)
                .Subscribe(async m => await GenerateWriteBackChangesWithDialogAsync(m.ConnectionIds));
            
            _messageQueue.MessageStream<SendAndRefreshCompleteMessage>().ObserveOn(_scheduler)
                .Subscribe(m =>
                {
                    // A failed send leaves the pending changes in place so they can still be seen
                    // and resent.
                    if (!m.Success) return ;

                    Parallel.ForEach(m.ConnectionIds, g =>
                    {
                        // GetSourceCache creates an entry if one is missing, so a connection with
                        // no cache gets an empty one with requiresRefresh set to true.
                        GetSourceCache(g).cellValueChange.Clear();
                    });
                    
                    // Only the dictionary entries are removed; list view models that already exist
                    // keep the SourceCache they were given, and the next lookup starts a new load.
                    _listCaches.Clear();
                      
                });
            
            _messageQueue.MessageStream<OnConnectionRefreshedMessage>().ObserveOn(_scheduler)
                .Subscribe(m =>
                {
                    // Unlike the send-complete handler, this one skips connections that have no
                    // cache yet, so a refresh never creates an entry.
                    if(!ConnectionChangesCache.ContainsKey(m.ConnectionId)) return;
                    GetSourceCache(m.ConnectionId).cellValueChange.Clear();
                    _listCaches.Clear();
                });

            _messageQueue.MessageStream<SendAndRefreshErrorMessage>().ObserveOn(_scheduler)
                .Subscribe(m =>
                {
                    // Both the exception, which carries the per-cell errors, and the values read
                    // back after the write are needed to re-mark the cached changes.
                    if(m.WriteBackException == null || !m.NewValues.HasValue) return;
                    var connectionId = m.NewValues.Value.connectionId;
                    // Errors are keyed by the same SeedFactorHash of dimension member ids that
                    // each change uses; ToDictionary throws if two errors share one key.
                    var errorDictionary = m.WriteBackException.CellErrors.ToDictionary(
                        e => new SeedFactorHash<long>(e.DimensionMembers), e => e);
                    
                    var cacheEntry = GetSourceCache(connectionId).cellValueChange;

                    void UpdateCache(ISourceUpdater<CellValueChangeViewModel, int> updater)
                    {
                        // The items are copied to a list first so the source is not enumerated while
                        // it is updated.
                        foreach (var c in updater.Items.ToList())
                        {
                            // Each item is passed through UpdateCacheValue and written back under
                            // its own key, so the cache keeps the same items with refreshed
                            // status.
                            updater.AddOrUpdate(UpdateCacheValue(
                                c, 
                                m.NewValues.Value.NewValues,
                                errorDictionary));
                        }
                    }
                    
                    cacheEntry.Edit(UpdateCache);
                    
                    // Marks the connection as not needing a refresh while keeping the existing
                    // SourceCache, so a later GenerateChangesMessage for it returns early.
                    UpdateSourceCache(connectionId, (false, cacheEntry));
                });
        }
        
        /// <summary>
        /// When an entry already exists, only the requiresRefresh flag is taken from updatedValue
        /// and the stored SourceCache is kept; the whole tuple is stored only when the connection
        /// has no entry yet.
        /// </summary>
        public void UpdateSourceCache(Guid connectionId, (bool requiresRefresh, SourceCache<CellValueChangeViewModel, int> cellValueChange) updatedValue)
        {
            ConnectionChangesCache.AddOrUpdate(connectionId, updatedValue,
                (i, o) =>
                {
                    o.requiresRefresh = updatedValue.requiresRefresh;
                    return o;
                });
        }
       
        /// <summary>
        /// Creates an entry on first use, with requiresRefresh set to true and a cache keyed by
        /// each view model's GetHashCode.
        /// </summary>
        public virtual (bool requiresRefresh, SourceCache<CellValueChangeViewModel, int> cellValueChange) GetSourceCache(
            Guid connectionId)
        {
            return ConnectionChangesCache.GetOrAdd(connectionId,
                g => (requiresRefresh: true,
                    cellValueChange: new SourceCache<CellValueChangeViewModel, int>(c => c.GetHashCode())));
        }

        public IEnumerable<(bool requiresRefresh, SourceCache<CellValueChangeViewModel, int> cellValueChange)>
            GetSourceCaches(Guid groupId)
        {
            // Returns one entry per connection in the group and creates any entries that are
            // missing.
            return ConnectionGroupTracker.GetGroupedConnectionsById(groupId).connections.Select(g => GetSourceCache(g.Guid));
        }

        internal virtual async Task GenerateWriteBackChangesWithDialogAsync(IEnumerable<Guid> connectionIds)
        {
            var idList = connectionIds.ToList();
            // A single connection whose flag is false stops the whole run, including the dialog.
            if (idList.Any(i => GetSourceCache(i).requiresRefresh == false)) return;
            var showDialogMessage = new ShowProgressDialogMessage(Guid.NewGuid());

            // Only the first id decides between the sync path and the direct path; for an empty
            // list, FirstOrDefault passes Guid.Empty.
            var nextConnection =
                ConnectionGroupTracker.GetConnection(idList.FirstOrDefault());
            
            if (nextConnection.IsMultiSheet && nextConnection.IsWritable && nextConnection.GroupId.HasValue)
            {
                showDialogMessage.TitleStream.OnNext(UIStrings.SendAndRefreshProgressDlg_Syncing);
                _messageQueue.Publish(showDialogMessage);
                
                // The handler disposes its own subscription on the first completion message, so it
                // runs once. SingleAssignmentDisposable also covers a message that arrives before
                // the Disposable is assigned, because an assignment after Dispose is disposed at
                // once.
                var waitforChangesComplete = new SingleAssignmentDisposable();
                
                waitforChangesComplete.Disposable = _messageQueue
                    .MessageStream<SyncConnectionsCompletedMessage>().Subscribe(async m =>
                    {
                        waitforChangesComplete.Dispose();

                        showDialogMessage.TitleStream.OnNext(UIStrings.SendAndRefreshProgressDlg_Finding);
                        await PerformGetWriteBackChanges(idList, showDialogMessage);
                    });
                
                // Published only after the subscription above exists, so the completion message
                // cannot be missed.
                _messageQueue.Publish(new SyncConnectionsMessage(idList));
            }
            else
            {
                showDialogMessage.TitleStream.OnNext(UIStrings.SendAndRefreshProgressDlg_Finding);
                _messageQueue.Publish(showDialogMessage);
                await PerformGetWriteBackChanges(idList, showDialogMessage);
            }
        }

        internal virtual async Task PerformGetWriteBackChanges(
            List<Guid> idList, ShowProgressDialogMessage showDialogMessage)
        {
            try
            {
                var (loadingTasks, resultCount) = await GenerateWriteBackChanges(idList);
                
                // Null entries are skipped, because CreateSearchableListViewModelAsync returns no
                // task for a change without a line item. The continuation does not inspect t, so
                // HandleSuccess runs once every loading task has ended, whether it completed or
                // faulted.
                await Task.WhenAll(loadingTasks.Where(t => t != null)).ContinueWith(t =>
                {
                    HandleSuccess(showDialogMessage, resultCount);
                });
            }
            catch (Exception)
            {
                // Any failure, including the AggregateException from GenerateWriteBackChanges,
                // replaces the success status with the error status and a close button.
                HandleErrorGettingChanges(showDialogMessage);
            }
            finally
            {
                // Published whether finding the changes succeeded or failed.
                _messageQueue.Publish(new OnChangesGeneratedMessage(idList));
            }
        }

        internal virtual void HandleSuccess(ShowProgressDialogMessage showDialogMessage, int resultCount)
        {
            // The count fills the format string along with a singular or plural word: 1 uses the
            // singular word, 3 uses the plural, and 0 shows the no-changes text instead.
            showDialogMessage.StatusStream.OnNext(resultCount > 0
                        ? String.Format(UIStrings.SendAndRefreshProgressDlg_FoundChanges, resultCount
                            , resultCount == 1 ? UIStrings.SendAndRefreshDlg_SingularChange : UIStrings.SendAndRefreshDlg_PluralChange)
                        : UIStrings.SendAndRefreshProgressDlg_NoChangesFound);

            // Switches the dialog from the indeterminate spinner to a full bar to show that the
            // work is finished.
            showDialogMessage.IndeterminateOptions.IsIndeterminateStream.OnNext(false);
            showDialogMessage.DeterminateOptions.PercentageProgressStream.OnNext(100);

            var commandOptions = new CommandOptions();
            commandOptions.CommandText.OnNext(UIStrings.SendAndRefreshProgressDlg_CloseBtn);

            commandOptions.CommandAction = () =>
            {
                _messageQueue.PublishStateful(new CloseMessageDialogMessage(showDialogMessage.Id));
            };
            
            // The close button is added only when the work ends, so the dialog cannot be closed
            // through it while changes are still being found.
            showDialogMessage.CommandsSourceCache.AddOrUpdate(commandOptions);
        }

        internal virtual void HandleErrorGettingChanges(ShowProgressDialogMessage showDialogMessage)
        {
            // Matches HandleSuccess, except that closing the dialog also hides the changes view of
            // the active window, if there is one.
            showDialogMessage.StatusStream.OnNext(
                                UIStrings.SendAndRefreshProgressDlg_ErrorFindingChanges);

                            showDialogMessage.IndeterminateOptions.IsIndeterminateStream.OnNext(false);
                            showDialogMessage.DeterminateOptions.PercentageProgressStream.OnNext(100);
                            var commandOptions = new CommandOptions();
                            showDialogMessage.StatusStream.OnNext(
                                UIStrings.SendAndRefreshProgressDlg_ErrorFindingChanges);
                            commandOptions.CommandText.OnNext(UIStrings.SendAndRefreshProgressDlg_CloseBtn);
                            commandOptions.CommandAction = () =>
                            {
                                _messageQueue
                                    .PublishStateful(new CloseMessageDialogMessage(showDialogMessage.Id));

                                if (_windowTracker.ActiveWindow.HasValue)
                                {
                                    _messageQueue.Publish(new HideChangesViewMessage(_windowTracker.ActiveWindow.Value));
                                }
                            };
                            showDialogMessage.CommandsSourceCache.AddOrUpdate(commandOptions);
        }
        
        internal virtual void HandleErrorSyncingConnections(ShowProgressDialogMessage showDialogMessage)
        {
            // Same layout as HandleErrorGettingChanges, with the sync error text.
            showDialogMessage.StatusStream.OnNext(
                UIStrings.SendAndRefreshProgressDlg_ErrorSyncingConnections);

            showDialogMessage.IndeterminateOptions.IsIndeterminateStream.OnNext(false);
            showDialogMessage.DeterminateOptions.PercentageProgressStream.OnNext(100);
            var commandOptions = new CommandOptions();
            showDialogMessage.StatusStream.OnNext(
                UIStrings.SendAndRefreshProgressDlg_ErrorSyncingConnections);
            commandOptions.CommandText.OnNext(UIStrings.SendAndRefreshProgressDlg_CloseBtn);
            commandOptions.CommandAction = () =>
            {
                _messageQueue
                    .PublishStateful(new CloseMessageDialogMessage(showDialogMessage.Id));

                if (_windowTracker.ActiveWindow.HasValue)
                {
                    _messageQueue.Publish(new HideChangesViewMessage(_windowTracker.ActiveWindow.Value));
                }
            };
            showDialogMessage.CommandsSourceCache.AddOrUpdate(commandOptions);
        }

        internal virtual async Task<(List<Task> loadingTasks, int resultCount)>  GenerateWriteBackChanges(IEnumerable<Guid> connectionIds)
        {
            var resultCount = 0;
            List<Exception> exceptions  = new List<Exception>();
            var loadingTasks = new List<Task>();

            // Connections are handled one after another; a failure on one is recorded and the loop
            // moves on, so the rest still get their changes.
            foreach (var connectionId in connectionIds)
            {
                try
                {
                    var changeSet = await GenerateWriteBackChanges(connectionId);

                    var cacheEntry = GetSourceCache(changeSet.connectionId);

                    var cache = cacheEntry.cellValueChange;

                    // The old changes are cleared immediately, while new items are added later
                    // through the scheduler.
                    cache.Clear();

                    foreach (var change in changeSet.cellValueChanges)
                    {
                         
                         // The factory's initializer attaches the model change to the new view
                         // model.
                         var cellVm = await _cellValueChangeViewModelFactory.CreateAsync(vm => vm.Change = change);

                        if (change.LineItemId.HasValue)
                        {

                           var (viewModel, loadTask) = await CreateSearchableListViewModelAsync(changeSet.connectionId, cellVm);

                           loadingTasks.Add(loadTask);

                         // The add is queued on the UI scheduler; the dropdown itself is attached
                         // later, when its load task finishes.
                         Scheduler.Schedule(_scheduler, () => cache.AddOrUpdate(viewModel));
                        }
                        else
                        {
                         Scheduler.Schedule(_scheduler, () => cache.AddOrUpdate(cellVm));
                        }
                    }
                    // Counts every difference, including line item changes whose dropdown is still
                    // loading.
                    resultCount += changeSet.cellValueChanges.Count();
                }
                catch (Exception e)
                {
                    // A failed connection ends up with an empty cache, so changes from an earlier
                    // run are not shown as current.
                    GetSourceCache(connectionId).cellValueChange.Edit(o => o.Clear());
                    exceptions.Add(e);
                }
            }

            if (exceptions.Any())
            {
                // Thrown only after every connection has been tried, so all failures are reported
                // together.
                throw new AggregateException(exceptions);
            }

            return (loadingTasks, resultCount);
        }

        internal virtual async Task<(Guid connectionId, IEnumerable<CellValueChange> cellValueChanges)> GenerateWriteBackChanges(Guid connectionId)
        {
            // A connection with no sheet id fails before anything is read.
            if (!ConnectionGroupTracker.TryGetSheetId(connectionId, out var sheetId))
            {
                throw new ArgumentException("No Sheet Found for connection", nameof(connectionId));

            }

            var sheet = await _sheetRepository.Read(sheetId);

            if (sheet == null && System.Diagnostics.Debugger.IsAttached)
            {
                // Only pauses an attached debugger; a null sheet is still passed to the comparer.
                System.Diagnostics.Debugger.Break();

            }
            var connection = ConnectionGroupTracker.GetConnection(connectionId);
            // Each value from the comparer is one differing cell, which becomes one change.
            var comparerResult = (await _sheetValuesComparer.CompareAsync(sheet, connection)).Values;
            
            return (connectionId, comparerResult);
            
        }

          /// <summary>
          /// Compares the change's new value with the latest value written for the same dimension
          /// members. For example, if the new value is 5 and the latest value is 3, OldValue
          /// becomes 3 and Position is updated; if the latest value is 5, or there is none, the
          /// change is disabled. This method only ever sets IsDisabled to true.
          /// </summary>
          internal virtual CellValueChangeViewModel UpdateCacheValue(
            CellValueChangeViewModel cellValueChange, 
            IReadOnlyDictionary<SeedFactorHash<long>, (ImmutableVector position, byte color, object value)> latestValues,
              IReadOnlyDictionary<SeedFactorHash<long>, CellError> errorCodeDictionary = null
          )
        {
            UpdateErrorWarningStatus(cellValueChange, errorCodeDictionary);

            if (latestValues != null && latestValues.ContainsKey(cellValueChange.Change.DimensionMembersIds))
            {
                var currentValue = latestValues[cellValueChange.Change.DimensionMembersIds];
                if (!_sheetValuesComparer.AreEqual(currentValue.value, cellValueChange.NewValue))
                {
                    cellValueChange.OldValue = currentValue.value;
                    cellValueChange.Position = currentValue.position;
                }
                else
                {
                    cellValueChange.IsDisabled = true;
                }
            }
            else
            {
                cellValueChange.IsDisabled = true;
            }

            return cellValueChange;
        }

        internal virtual void UpdateErrorWarningStatus(
            CellValueChangeViewModel cellValueChange, 
            IReadOnlyDictionary<SeedFactorHash<long>, CellError> errorCodeDictionary)
        {
            // A null dictionary leaves the existing error and warning state untouched, which
            // differs from an empty dictionary, where every status is cleared.
            if(errorCodeDictionary == null) return;

            if (errorCodeDictionary.TryGetValue(cellValueChange.Change.DimensionMembersIds, out var error))
            { 
                SetErrorWarningStatus(cellValueChange, error);
            }
            else
            {
                // A change that no longer has an entry loses any error or warning from an earlier
                // attempt.
                ClearErrorWarningStatus(cellValueChange);
            }
        }

        internal virtual void SetErrorWarningStatus(
            CellValueChangeViewModel cellValueChange, 
            Plugins.Data.Models.CellError error)
        {
            cellValueChange.ErrorCode = error.Code;
            // A read-only cell is reported as a warning, not an error; every other code is an
            // error. The two flags are set as opposites.
            if (error.Code == CellMutationErrorCode.ReadOnlyCell)

            {
                cellValueChange.HasWarning = true;
                // The RestSharp AddSpaces extension splits the PascalCase enum name into words, so
                // ReadOnlyCell is shown as Read Only Cell.
                cellValueChange.WarningMessage = error.Code.ToString().AddSpaces();
                cellValueChange.HasError = false;
                cellValueChange.ErrorMessage = String.Empty;
            }
            else
            {
                cellValueChange.HasError = true;
                cellValueChange.ErrorMessage = error.Code.ToString().AddSpaces();
                cellValueChange.HasWarning = false;
                cellValueChange.WarningMessage = String.Empty;
            }
        }

        internal virtual void ClearErrorWarningStatus(
            CellValueChangeViewModel cellValueChange)
        {
            cellValueChange.ErrorCode = null;
            cellValueChange.HasWarning = false;
            cellValueChange.WarningMessage = String.Empty;
            cellValueChange.HasError = false;
            cellValueChange.ErrorMessage = String.Empty;
        }

        internal virtual async Task<(CellValueChangeViewModel change, Task loadCacheEntryTask)> CreateSearchableListViewModelAsync(
            Guid connectionId, CellValueChangeViewModel change)
        {
            if(change.Change.LineItemId == null)
            {
                // Returning a null task signals that there is nothing to wait for.
                return (change, null);
               
            }

            var connection = ConnectionGroupTracker.GetConnection(connectionId);
            
            // ShowAll comes from the matching line item's format; it stays null when no dimension
            // has that id or the match is not a LineItem.
            var showAll = (connection.LineItemsAsDimension.dimensions.FirstOrDefault(
                        y => y.ID == change.Change.LineItemId) as LineItem)?.Format.ShowAll;
            
            // The cache is shared per line item, so the first request for a line item decides
            // which workspace, model, module and ShowAll value its labels are loaded with.
            var cacheEntry = GetListSourceCache(connection, change.Change.LineItemId.Value, showAll);
            
            var listViewModel = await _searchableStringListViewModelFactory.CreateAsync(list => {
                list.SourceCache = cacheEntry.listItems;
                list.SelectedItem = change.NewValue?.ToString();});
            
            // Change notifications stay held back while the labels load and are released on the UI
            // scheduler below.
            var delayNotifications = listViewModel.DelayChangeNotifications();

            var loadCacheEntryTask = Task.Run(async () =>
            {
                await cacheEntry.loadCache;
                // Subscriptions are wired only after the labels have arrived.
                listViewModel.RegisterDisposables(SetupListViewModelSubscriptions(listViewModel, change));
            }).ContinueWith(t =>
            {
                Scheduler.Schedule(_scheduler, () =>
                {
                    delayNotifications.Dispose();
                    change.SearchableItemList = listViewModel;
                    // The selection is set again now that the items are present, in case the first
                    // assignment came before its label was in the list.
                    listViewModel.SelectedItem = change.NewValue?.ToString();
                 });
            });

            // The returned task finishes once the UI work has been queued, not when it has run.
            return (change, loadCacheEntryTask);
          
        }

        /// <summary>
        /// This is an iterator, so each subscription is created only when RegisterDisposables
        /// enumerates it.
        /// </summary>
        private IEnumerable<IDisposable> SetupListViewModelSubscriptions(
            SearchableStringListViewModel listViewModel,
            CellValueChangeViewModel changeViewModel)
        {
       
            // A choice made in the dropdown becomes the change's new value.
            yield return listViewModel.WhenAny(s => s.SelectedItem, o => o.Value)
                .ObserveOn(_scheduler)
                .Subscribe(s => changeViewModel.NewValue = s);
            
            // Subscribing to ThrownExceptions keeps ReactiveUI from sending the list's exceptions
            // to its default handler; they are dropped here.
            yield return listViewModel.ThrownExceptions.Subscribe(o =>
            {
            });
            yield return Observable.FromEventPattern<DataErrorsChangedEventArgs>(
                listViewModel, nameof(listViewModel.ErrorsChanged)).ObserveOn(_scheduler).Subscribe(o =>
            {
                // Only validation of SelectedItem is copied to the change: all messages are joined
                // by line breaks, and the error is cleared when there are none.
                if (o.EventArgs.PropertyName == nameof(listViewModel.SelectedItem))
                {
                    var errors = listViewModel.GetErrors(nameof(listViewModel.SelectedItem))
                        ?.Cast<IValidationResult>().Select(v => v.Message).ToList();

                    if (errors != null && errors.Any())
                    {
                        changeViewModel.ErrorMessage = String.Join(Environment.NewLine, errors);
                        changeViewModel.HasError = true;
                    }
                    else
                    {
                        changeViewModel.ErrorMessage = String.Empty;
                        changeViewModel.HasError = false;
                    }
                }
            });
        }
        private (Task loadCache, SourceCache<string, int> listItems) GetListSourceCache(
            DorriliaConnection connection, long lineItemId, bool? showAll = null)
        {
            return GetListSourceCache(connection.WorkspaceID, connection.ModelID, connection.ModuleID,
                lineItemId, showAll);
        }

        #region over the wire requests

        
        private (Task loadCache, SourceCache<string, int> listItems) GetListSourceCache(
            Guid workspaceId, Guid modelId, long moduleId, long lineItemId, bool? showAll = null)
        {
            // The load starts inside the factory, so it begins when the entry is first added, and
            // later callers receive the same task and cache.
            return _listCaches.GetOrAdd(lineItemId, l =>
            { 
                // Labels are keyed by their string hash code.
                var newCache = new SourceCache<string, int>(s => s.GetHashCode());

                return (Task.Run(async () => await LoadLineItemListIntoCache(
                    workspaceId, modelId, moduleId, lineItemId, showAll, newCache)), newCache);
            });
        }

        private async Task LoadLineItemListIntoCache(
            Guid workspaceId, Guid modelId, long moduleId, long lineItemId, 
            bool? showAll, object cache)
        {
             var observable = await _lineItemDimensionMemberRepositoryFactory()
                .GetDimensionMembersByLineItemIdAsync(workspaceId
                    , modelId, moduleId, lineItemId, showAll);
            
            // ToEnumerable blocks until the observable completes; this runs inside the Task.Run
            // started in GetListSourceCache.
            var dimensionMembers = observable.ToEnumerable().ToList();
            
            (cache as SourceCache<string, int>)?.Edit(o =>
            {
                // Clearing first means a reload replaces the labels instead of adding to them.
                o.Clear();
                o.AddOrUpdate(dimensionMembers.Select(d => d.Label));
            });
        }

        #endregion

    }
}
