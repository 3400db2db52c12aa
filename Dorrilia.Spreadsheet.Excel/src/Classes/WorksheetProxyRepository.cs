/*
 * Mirrors the application proxy's worksheet cache, keyed by sheet id, into a bindable collection
 * and relays active-worksheet changes to its own subscribers. Renames run through the task
 * scheduler, while copies and lookups run directly on the caller's thread against the application
 * proxy.
 */
using System.Threading.Tasks;
using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Spreadsheet.Excel.Interfaces;
using Dorrilia.Spreadsheet.Interfaces;
using System;
using Dorrilia.Integrations.Common.Extensions;
using DynamicData;
using System.Reactive.Subjects;
using DynamicData.Binding;
using System.Reactive.Linq;

namespace Dorrilia.Spreadsheet.Excel.Classes
{
    internal class WorksheetProxyRepository : IWorksheetProxyRepository, IWorksheetTracker
    {
        private readonly IExcelApplicationProxy _excelApplicationProxy;
        private readonly ITaskScheduler _scheduler;

        /// <summary>
        /// A plain Subject replays nothing, so subscribers see only the changes made after they
        /// subscribe. The workbook repository's active stream, by contrast, holds a current value.
        /// </summary>
        private readonly Subject<IWorksheetProxy> _activeWorksheetProxyStream = new Subject<IWorksheetProxy>();

        public IObservableCollection<IWorksheetProxy> WorksheetProxies { get; } = new ObservableCollectionExtended<IWorksheetProxy>();

        public WorksheetProxyRepository(IExcelApplicationProxy excelApplicationProxy, ITaskScheduler scheduler)
        {
            _excelApplicationProxy = excelApplicationProxy;
            _scheduler = scheduler;

            GetWorksheetProxyCollectionChangesStream()
                .Bind(WorksheetProxies)
                .Subscribe();

            _excelApplicationProxy.ActiveWorksheetProxyStream.Subscribe(OnActiveWorksheetChanged);
        }

        /// <summary>
        /// Each change is pushed from its own thread-pool task, so two quick changes can reach
        /// subscribers out of order and on different threads.
        /// </summary>
        private void OnActiveWorksheetChanged(IWorksheetProxy ws) => Task.Run(() => _activeWorksheetProxyStream.OnNext(ws));

        public IObservable<IChangeSet<IWorksheetProxy, long>> GetWorksheetProxyCollectionChangesStream()
        {
            // Transform changes the cached items to IWorksheetProxy and keeps the long sheet-id
            // keys.
            return _excelApplicationProxy.WorksheetProxiesCache.Connect().Transform(w => (IWorksheetProxy)w);
        }

        /// <summary>
        /// Unlike the rename, this calls the application proxy on the caller's thread and does not
        /// go through the scheduler.
        /// </summary>
        public bool TryCopySheet(long sheetId)
        {
            return _excelApplicationProxy.TryCopyWorksheet(sheetId);
        }

        public async Task<bool> TryRenameSheetAsync(long sheetId, string newSheetName)
        {
            // The rename runs through the scheduler, and its result comes back through the awaited
            // task.
            return await _scheduler.InvokeAsync(() => _excelApplicationProxy.TryRenameWorksheet(sheetId, newSheetName));
        }

        public bool TryGetWorksheetProxy(long id, out IWorksheetProxy worksheetProxy)
        {
            return _excelApplicationProxy.WorksheetProxiesCache.TryGetByKey(id, out worksheetProxy);
        }

        public IObservable<IWorksheetProxy> ActiveWorksheetProxyStream => _activeWorksheetProxyStream;
    }
}
