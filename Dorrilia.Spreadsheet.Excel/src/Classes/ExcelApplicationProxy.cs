/*
 * Mirrors Excel's open workbooks and worksheets as proxy objects in two keyed reactive caches, and
 * publishes the active window, workbook and worksheet through behavior-subject streams. Excel
 * event handlers for workbooks and sheets being opened, activated, saved, closed, added or deleted
 * keep both caches in step with the live application. Worksheet proxies are keyed by a sheet id
 * from the Excel C API call xlSheetId, and workbook proxies are keyed by workbook name. Lookups
 * map a proxy back to a live COM Worksheet by name first and then by id. The async getters run
 * that COM access through the injected scheduler, while stream notifications and many cache edits
 * run on thread-pool tasks.
 */
#pragma warning disable CA1416
namespace Dorrilia.Spreadsheet.Excel.Classes
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reactive.Subjects;
    using System.Runtime.InteropServices;
    using System.Threading.Tasks;
    using Dorrilia.CoreLib.Interfaces;
    using Dorrilia.Integrations.Common.Extensions;
    using Dorrilia.Integrations.Common.Interfaces;
    using Dorrilia.Plugins.Logging.LoggingProxy.Interfaces;
    using Dorrilia.Spreadsheet.Excel.Extensions;
    using Dorrilia.Spreadsheet.Excel.Interfaces;
    using Dorrilia.Spreadsheet.Excel.Models;
    using Dorrilia.Spreadsheet.Interfaces;

    using DynamicData;

    using ExcelDna.Integration;

    using Microsoft.Office.Interop.Excel;

    using Workbook = Microsoft.Office.Interop.Excel.Workbook;

    internal partial class ExcelApplicationProxy : IExcelApplicationProxy, IWorksheetProvider, IWorkbookProvider, IDisposable
    {
        /// <summary>
        /// Behavior subjects replay their latest value to each new subscriber, and a new window
        /// proxy is pushed here on every window activation.
        /// </summary>
        private readonly BehaviorSubject<IExcelWindowProxy> _activeWindowProxyStream;
        private readonly BehaviorSubject<IWorkbookProxy> _activeWorkbookProxyStream;
        private readonly BehaviorSubject<IWorksheetProxy> _activeWorksheetProxyStream;
        /// <summary>
        /// Receives the proxy for each workbook Excel reports as opened, right after the same proxy
        /// is pushed to the active workbook stream.
        /// </summary>
        private readonly BehaviorSubject<IWorkbookProxy> _openedWorkbookProxyStream;
        private readonly ILoggingProxy _log;
        private readonly ITaskScheduler _scheduler;
        private readonly IReactiveMessageQueue _messageQueue;

        public IObservable<IExcelWindowProxy> ActiveWindowProxyStream => _activeWindowProxyStream;

        public IObservable<IWorkbookProxy> ActiveWorkbookProxyStream => _activeWorkbookProxyStream;

        public IObservable<IWorksheetProxy> ActiveWorksheetProxyStream => _activeWorksheetProxyStream;

        public IObservable<IWorkbookProxy> OpenedWorkbookProxyStream => _openedWorkbookProxyStream;

        /// <summary>
        /// Succeeds only if the id is cached, the cached proxy is the concrete WorksheetProxy and
        /// the live sheet still resolves. The proxy is changed in place rather than re-added, so
        /// its cache key stays the same.
        /// </summary>
        public bool TryRenameWorksheet(long sheetId, string newSheetName)
        {
            var result = WorksheetProxiesCache.TryGetByKey(sheetId, out var worksheetProxy);
            if (!result)
            {
                return false;
            }

            if (worksheetProxy is not WorksheetProxy worksheetProxyModel)
            {
                return false;
            }

            result = TryGetWorksheet(sheetId, out var worksheetToRename);
            if (!result)
            {
                return false;
            }

            // Excel is only written to when the name actually differs, but the proxy name is set
            // either way.
            if (worksheetToRename.Name != newSheetName)
            {
                worksheetToRename.Name = newSheetName;
            }

            worksheetProxyModel.Name = newSheetName;
            return true;
        }

        /// <summary>
        /// Copying with the source sheet as the After argument places the copy directly behind it,
        /// so the copy is read back at Index + 1.
        /// </summary>
        public bool TryCopyWorksheet(long sheetId)
        {
            try
            {
                if (!TryGetWorksheet(sheetId, out var worksheetToCopy))
                {
                    return false;
                }

                if (worksheetToCopy == null)
                {
                    return false;
                }

                worksheetToCopy.Copy(Type.Missing, worksheetToCopy);
                var workbook = Application().ActiveWorkbook;
                if (workbook.Sheets[worksheetToCopy.Index + 1] is Worksheet newWorksheetName)
                {
                    // A closing parenthesis is appended when the copy's name doesn't end with one
                    // and the result still fits ExcelHelper.MaxSheetNameLength; for example "Data
                    // (2" becomes "Data (2)".
                    if (newWorksheetName.Name.Last() != ')'
                        && ($"{newWorksheetName.Name})").Length <= ExcelHelper.MaxSheetNameLength)
                    {
                        newWorksheetName.Name += ")";
                    }

                    var worksheetProxy = new WorksheetProxy(
                        GetSheetId(workbook, newWorksheetName),
                        newWorksheetName.Name,
                        workbook.Name,
                        newWorksheetName.ProtectContents);

                    // The cache add runs on a thread-pool task, so true can be returned before the
                    // new proxy is visible in the cache.
                    Task.Run(() => WorksheetProxiesCache.Edit(o =>
                        o.AddOrUpdate(worksheetProxy)));
                    return true;
                }

                return false;
            }
            catch (Exception)
            {
                // Any exception from the COM calls ends here and the method returns false.
                _log?.Error("ExcelApplicationProxy TryCopySheet: failed to copy worksheet");
            }

            return false;
        }

        public string GetPath() => Application().Path;

        public SourceCache<IWorkbookProxy, string> WorkbookProxiesCache { get; }

        public SourceCache<IWorksheetProxy, long> WorksheetProxiesCache { get; }

        /// <summary>
        /// Returns false both when the id isn't cached and when the cached proxy no longer resolves
        /// to a live sheet.
        /// </summary>
        public bool TryGetWorksheet(long sheetId, out Worksheet worksheet)
        {
            var result = WorksheetProxiesCache.TryGetByKey(sheetId, out var worksheetProxy);
            if (result)
            {
                worksheet = GetWorksheet(worksheetProxy);
                return worksheet != null;
            }

            worksheet = null;
            return false;
        }

        /// <summary>
        /// Every COM access in this class goes through this cast of ExcelDna's application object.
        /// </summary>
        private Microsoft.Office.Interop.Excel.Application Application()
            => (Microsoft.Office.Interop.Excel.Application)ExcelDnaUtil.Application;

        private void OnWorkbookOpen(Workbook wb)
        {
            // A workbook that is already cached reuses its existing proxy instead of being
            // rebuilt.
            TryAddWorkbookProxy(wb, out var proxy);

            Task.Run(() =>
            {
                _activeWorkbookProxyStream.OnNext(proxy);
                _openedWorkbookProxyStream.OnNext(proxy);
            });
        }

        private void OnWorkbookBeforeClose(Workbook wb, ref bool cancel)
        {
            // The name is read now, because the queued macro runs later and looks the workbook up
            // only by this string.
            var workbookName = wb.Name;

            // The save prompt may still keep the workbook open, so removal waits until Excel is
            // idle and runs only if the workbook is gone.
            ExcelAsyncUtil.QueueAsMacro(_ =>
            {
                if (GetWorkbook(workbookName) == null)
                {
                    RemoveWorkbookAndChildWorksheetsAsync(workbookName);
                }
            }, null);
        }

        private void OnSheetBeforeDelete(object sh)
        {
            // Only worksheets of cached workbooks are handled; removal matches on workbook and
            // sheet name and runs on the thread pool.
            if (sh is Worksheet worksheet)
            {
                if (worksheet.Parent is Workbook workbook
                    && WorkbookProxiesCache.TryGetByKey(workbook.Name, out var workbookProxy))
                {
                    RemoveWorksheetAsync(workbookProxy, worksheet.Name);
                }
            }
        }

        private void OnSheetDeactivate(object sh)
        {
            // Called only for its side effect of scheduling cache reconciliation; the returned
            // names are discarded.
            CheckForWorksheetChanges(sh, out _, out _);
        }

        private void OnWindowActivate(Workbook wb, Microsoft.Office.Interop.Excel.Window wn)
        {
            // The window proxy is built from the native window handle only.
            var excelWindow = new ExcelWindowProxy(wn.Hwnd);

            Task.Run(() => _activeWindowProxyStream.OnNext(excelWindow));
        }

        private void OnWorkbookActivate(Workbook wb)
        {
            // Ensures that a workbook first seen through activation gets a proxy before it is
            // published as active.
            TryAddWorkbookProxy(wb, out var proxy);

            Task.Run(() => _activeWorkbookProxyStream.OnNext(proxy));
        }

        private void OnSheetActivate(object sh)
        {
            // For a chart sheet, or a sheet whose parent isn't a Workbook, the names stay null or
            // partly null.
            CheckForWorksheetChanges(sh, out var workbookName, out var worksheetName);

            Task.Run(() =>
            {
                // The match is by sheet and workbook name rather than id; nothing is published
                // when no cached proxy matches both names.
                if (WorksheetProxiesCache.Items.FirstOrDefault(
                        kvp => kvp.Name == worksheetName &&
                        kvp.WorkbookName == workbookName) is WorksheetProxy worksheetProxy)
                {
                    _activeWorksheetProxyStream.OnNext(worksheetProxy);
                }
            });
        }

        /// <summary>
        /// A save that changes the workbook's name leaves the new name uncached. For example, if
        /// "Book1" is saved as "Report.xlsx", the cache still holds "Book1" while Excel lists
        /// "Report.xlsx". The old entry is removed and a proxy is added under the new name.
        /// </summary>
        private void OnWorkbookAfterSave(Workbook workbook, bool success)
        {
            if (!success)
            {
                return;
            }

            if (!WorkbookProxiesCache.TryGetByKey(workbook.Name, out _))
            {
                var refreshedWorkbooks = Application().Workbooks.Cast<Workbook>()
                    .Select(wb => wb.Name)
                    .ToList();

                // Holds the cached workbook names that are no longer in Excel's current workbook
                // list.
                var intersection = WorkbookProxiesCache.Keys.Except(refreshedWorkbooks);
                TryAddWorkbookProxy(workbook, out var newWorkbookProxy);

                foreach (var workbookName in intersection)
                {
                    RemoveWorkbookAndChildWorksheetsAsync(workbookName);
                }

                // Unlike the other handlers, this publishes on the event thread rather than on a
                // task.
                _activeWorkbookProxyStream.OnNext(newWorkbookProxy);
            }
        }

        private void OnWorkbookNewSheet(Workbook wb, object sh)
        {
            if (sh is not Worksheet worksheet)
            {
                return;
            }

            // Hidden and very hidden sheets get no proxy, and neither do non-worksheet sheets.
            if (worksheet.Visible != XlSheetVisibility.xlSheetVisible)
            {
                return;
            }

            var worksheetProxy = new WorksheetProxy(
                GetSheetId(wb, worksheet),
                worksheet.Name,
                wb.Name,
                worksheet.ProtectContents);

            AddNewWorksheetProxy(worksheetProxy);
        }

        private void AddNewWorksheetProxy(WorksheetProxy worksheetProxy)
        {
            // AddOrUpdate is keyed by the proxy's Id, so a proxy with an already cached id
            // replaces the old entry.
            WorksheetProxiesCache.Edit(o => o.AddOrUpdate(worksheetProxy));
        }

        /// <summary>
        /// Reads the COM properties on the calling thread, then defers cache reconciliation to the
        /// scheduler.
        /// </summary>
        private void CheckForWorksheetChanges(object sheet, out string workbookName, out string worksheetName)
        {
            workbookName = default;
            worksheetName = default;

            if (sheet is not Worksheet worksheet)
            {
                return;
            }

            worksheetName = worksheet.Name;
            var worksheetProtectContents = worksheet.ProtectContents;
            // If the parent isn't a Workbook, workbookName stays null and no reconciliation is
            // scheduled.
            var workbook = worksheet.Parent as Workbook;

            if (workbook == null)
            {
                return;
            }

            workbookName = workbook.Name;

            // Copied into locals because C# does not allow out parameters to be captured inside a
            // lambda.
            var wbName = workbookName;
            var wsName = worksheetName;

            _scheduler.InvokeAsync(() =>
            {
                CheckForWorksheetChanges(wbName, wsName, worksheetProtectContents);
            });
        }

        /// <summary>
        /// When the workbook is cached but has no proxy of this name, a cached proxy with the
        /// sheet's id is updated to the current names and re-put. Otherwise a new proxy is added.
        /// Sheets that no longer resolve in Excel are skipped.
        /// </summary>
        private void CheckForWorksheetChanges(string workbookName, string worksheetName, bool worksheetProtectContents)
        {
            if (WorkbookProxiesCache.TryGetByKey(workbookName, out var workbookProxy))
            {
                if (workbookProxy.WorksheetProxies.FirstOrDefault(ws => ws.Name == worksheetName) is not
                    WorksheetProxy)
                {
                    if (GetWorksheet(worksheetName, workbookName) == null)
                    {
                        return;
                    }

                    var id = GetSheetId(workbookName, worksheetName);

                    if (WorksheetProxiesCache.TryGetByKey(id, out var newWorksheetProxy))
                    {
                        if (newWorksheetProxy is WorksheetProxy worksheetProxyModel)
                        {
                            if (worksheetProxyModel.Name != worksheetName)
                            {
                                worksheetProxyModel.Name = worksheetName;
                            }

                            if (worksheetProxyModel.WorkbookName != workbookName)
                            {
                                worksheetProxyModel.WorkbookName = workbookName;
                            }

                            // The object is re-put so that cache subscribers receive an update for
                            // the changed names.
                            WorksheetProxiesCache.AddOrUpdate(worksheetProxyModel);
                        }
                    }
                    else
                    {
                        var worksheetProxy = new WorksheetProxy(
                            id,
                            worksheetName,
                            workbookName,
                            worksheetProtectContents);

                        AddNewWorksheetProxy(worksheetProxy);
                    }
                }
            }

            // Pruning runs even when the workbook isn't cached. Every cached sheet id that no open
            // workbook's worksheet produces is removed, which drops deleted sheets and the sheets
            // of closed workbooks.
            var worksheets = Application().Workbooks.Cast<Workbook>()
                .SelectMany(wb => wb.Worksheets.Cast<Worksheet>()
                    .Select(ws => GetSheetId(wb.Name, ws.Name)));

            WorksheetProxiesCache.RemoveKeys(WorksheetProxiesCache.Keys.Except(worksheets));
        }

        private long GetSheetId(Workbook wb, Worksheet ws)
        {
            var workbookName = wb.Name;
            var worksheetName = ws.Name;

            return GetSheetId(workbookName, worksheetName);
        }

        /// <summary>
        /// Builds external reference text such as "[Book1.xlsx]Data" and converts the SheetId
        /// pointer of the returned ExcelReference to a long.
        /// </summary>
        private static long GetSheetId(string workbookName, string worksheetName)
        {
            return ((ExcelReference)XlCall.Excel(
                XlCall.xlSheetId,
                $"[{workbookName}]{worksheetName}")).SheetId.ToInt64();
        }

        private static string GetSheetName(long sheetId)
        {
            // Reverses GetSheetId by asking xlSheetNm for the name behind a one-cell reference
            // carrying the sheet id.
            var sheetReference = new ExcelReference(1, 1, 1, 1, new IntPtr(sheetId));
            var sheetNameObj = XlCall.Excel(XlCall.xlSheetNm, sheetReference);
            return sheetNameObj.ToString();
        }

        private void TryAddWorkbookProxy(Workbook workbook, out IWorkbookProxy workbookProxy)
        {
            // An already cached name returns the existing proxy and adds nothing.
            if (WorkbookProxiesCache.TryGetByKey(workbook.Name, out workbookProxy))
            {
                return;
            }

            if (workbook == null)
            {
                return;
            }

            // Proxies are built for every worksheet, so chart sheets are not included.
            var worksheetProxies = workbook.Worksheets.Cast<Worksheet>()
                .Select(ws =>
                    new WorksheetProxy(
                        GetSheetId(workbook, ws),
                        ws.Name,
                        workbook.Name,
                        ws.ProtectContents)
                ).ToList();
            // Deferred LINQ: the window handles are read only when this sequence is enumerated.
            var windowsProxyIds = workbook.Windows.Cast<Microsoft.Office.Interop.Excel.Window>()
                .Select<Microsoft.Office.Interop.Excel.Window, long>(w => w.Hwnd);

            var workbookProxyToAdd = new WorkbookProxy(
                workbook.FullName,
                workbook.Name,
                workbook.ReadOnly,
                workbook.ProtectStructure,
                windowsProxyIds,
                WorksheetProxiesCache);

            // Worksheets are added before the workbook, so by the time the workbook appears in its
            // cache its sheets are already in the worksheet cache.
            WorksheetProxiesCache.Edit(o => o.AddOrUpdate(worksheetProxies));
            WorkbookProxiesCache.Edit(o => o.AddOrUpdate(workbookProxyToAdd));

            workbookProxy = workbookProxyToAdd;
        }

        /// <summary>
        /// Returns the first open workbook whose name equals the argument with case-sensitive
        /// string equality, or null if none does.
        /// </summary>
        public Workbook GetWorkbook(string name) => Application()
            .Workbooks.Cast<Workbook>()
            .FirstOrDefault(wb => wb.Name == name);

        /// <summary>
        /// Name lookup comes first. If it fails and an id is given, each sheet's xlSheetId is
        /// compared so a proxy whose cached name is stale can still resolve. Null is returned when
        /// the workbook isn't open.
        /// </summary>
        internal virtual Worksheet GetWorksheet(string worksheetName, string workbookName, long? id = default)
        {
            var wb = GetWorkbook(workbookName);
            var worksheets = wb?.Worksheets.Cast<Worksheet>().ToList();
            var worksheet = worksheets?.FirstOrDefault(ws => ws.Name == worksheetName);

            if (worksheet != null)
            {
                return worksheet;
            }

            if (id.HasValue && worksheets != null)
            {
                foreach (var ws in worksheets)
                {
                    if (GetSheetId(workbookName, ws.Name) == id.Value)
                    {
                        return ws;
                    }
                }
            }

            return null;
        }

        private async Task RemoveWorkbookAndChildWorksheetsAsync(string workbookName)
        {
            await Task.Run(() =>
            {
                // No-op when the workbook is no longer cached.
                if (!WorkbookProxiesCache.TryGetByKey(workbookName, out var workbookProxy))
                {
                    return;
                }

                // The child ids are snapshotted with ToList before the edit, and the children are
                // removed before the workbook itself.
                WorksheetProxiesCache.Edit(o =>
                    o.RemoveKeys(workbookProxy.WorksheetProxies.ToList().Select(ws => ws.Id)));

                WorkbookProxiesCache.Edit(o => o.Remove(workbookProxy));
            });
        }

        private async Task RemoveWorksheetAsync(IWorkbookProxy workbookProxy, string worksheetName)
        {
            // Runs the removal on the thread pool.
            await Task.Run(() => RemoveWorksheet(workbookProxy, worksheetName));
        }

        private void RemoveWorksheet(IWorkbookProxy workbookProxy, string worksheetName)
        {
            WorksheetProxiesCache.Edit(o =>
            {
                // Searches Items by workbook and sheet name rather than by key; no match leaves
                // the cache unchanged.
                var worksheetProxy = WorksheetProxiesCache.Items
                    .FirstOrDefault(wsp => wsp.WorkbookName == workbookProxy.Name && wsp.Name == worksheetName);

                if (worksheetProxy != null)
                {
                    o.Remove(worksheetProxy);
                }
            });
        }

        internal virtual bool TryGetWorksheet(IWorksheetProxy worksheetProxy, out Worksheet worksheet)
        {
            worksheet = GetWorksheet(worksheetProxy);
            return worksheet != null;
        }

        /// <summary>
        /// Each ReleaseComObject call returns the remaining reference count. Looping stops at zero
        /// or after the given number of retries; an object with count 3 needs three calls returning
        /// 2, 1 and 0. With retries of 0 the loop never runs and the method returns false.
        /// </summary>
        internal static bool TryReleaseComObject<T>(T comObject, int retries = 30)
        {
            var attempts = retries;
            var releasedReferences = int.MaxValue;

            while (releasedReferences > 0 && attempts-- > 0)
            {
                releasedReferences = Marshal.ReleaseComObject(comObject);
            }

            if (releasedReferences != 0)
            {
                Console.WriteLine("Failed To release com");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Standard dispose pattern: true from here and false from the finalizer, and
        /// SuppressFinalize skips the finalizer after an explicit dispose.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~ExcelApplicationProxy()
        {
            Dispose(false);
        }

        public async Task<Worksheet> GetWorksheetAsync(long id)
        {
            // Returns null for an uncached id without calling the scheduler.
            var worksheetProxy = WorksheetProxiesCache.Lookup(id);
            return worksheetProxy.HasValue ? await GetWorksheetAsync(worksheetProxy.Value) : null;
        }

        public async Task<Worksheet> GetWorksheetAsync(IWorksheetProxy worksheetProxy)
        {
            // Passes the id so the fallback id scan can resolve a sheet whose cached name is
            // stale.
            return await _scheduler.InvokeAsync(() =>
                GetWorksheet(worksheetProxy.Name, worksheetProxy.WorkbookName, worksheetProxy.Id));
        }

        public async Task<Worksheet> GetWorksheetAsync(string worksheetName, string workbookName)
        {
            // Name-only lookup, so there is no id fallback.
            return await _scheduler.InvokeAsync(() => GetWorksheet(worksheetName, workbookName));
        }

        internal virtual Worksheet GetWorksheet(IWorksheetProxy worksheetProxy)
        {
            return GetWorksheet(worksheetProxy.Name, worksheetProxy.WorkbookName, worksheetProxy.Id);
        }

        public async Task<Workbook> GetWorkbookAsync(string name)
        {
            return await _scheduler.InvokeAsync(() => GetWorkbook(name));
        }

        public async Task<Workbook> GetWorkbookAsync(IWorkbookProxy workbookProxy)
        {
            return await _scheduler.InvokeAsync(() => GetWorkbook(workbookProxy.Name));
        }

        public async Task<Workbook> GetCurrentWorkbook()
        {
            // Reads the active workbook through the scheduler rather than on the caller's thread.
            return await _scheduler.InvokeAsync(() => Application().ActiveWorkbook);
        }

        /// <summary>
        /// Synchronous variant that touches COM on the caller's thread.
        /// </summary>
        public bool TryGetWorkbook(string name, out Workbook workbook)
        {
            workbook = GetWorkbook(name);

            return workbook != null;
        }
    }
}
