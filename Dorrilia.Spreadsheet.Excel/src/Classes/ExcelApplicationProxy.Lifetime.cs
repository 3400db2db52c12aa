/*
 * Builds the proxy's picture of the running Excel and keeps it current. The constructor first
 * creates the two caches and then walks the open workbooks through TryAddWorkbookProxy. It picks
 * the active workbook, worksheet and window out of that snapshot and seeds one BehaviorSubject
 * with each. Only then does it subscribe to the application's events, so any handler finds the
 * caches and streams already in place. Dispose runs once and removes the same handlers through
 * AttachEvents before it disposes the subjects and caches.
 */
#pragma warning disable CA1416
namespace Dorrilia.Spreadsheet.Excel.Classes
{
    using System.Linq;
    using System.Reactive.Subjects;
    using Dorrilia.CoreLib.Interfaces;
    using Dorrilia.Integrations.Common.Interfaces;
    using Dorrilia.Spreadsheet.Interfaces;
    using DynamicData;
    using Microsoft.Office.Interop.Excel;

    /// <summary>
    /// Construction and teardown: caches the open workbooks and their sheets, then follows the
    /// application's events.
    /// </summary>
    internal partial class ExcelApplicationProxy
    {
        private bool _disposed;

        public ExcelApplicationProxy(ILoggingFactory<ExcelApplicationProxy> loggingFactory, ITaskScheduler scheduler, IReactiveMessageQueue messageQueue)
        {
            _log = loggingFactory.Create();
            _scheduler = scheduler;
            _messageQueue = messageQueue;

            // Workbooks are keyed by Name and worksheets by Id; both caches must exist before the
            // loop below calls TryAddWorkbookProxy.
            WorkbookProxiesCache = new SourceCache<IWorkbookProxy, string>(wb => wb.Name);
            WorksheetProxiesCache = new SourceCache<IWorksheetProxy, long>(ws => ws.Id);

            IWorkbookProxy activeWorkbookProxy = null;
            foreach (Workbook workbook in Application().Workbooks)
            {
                TryAddWorkbookProxy(workbook, out var proxy);
                // ActiveWorkbook is null when no workbook is active; the null-conditional then
                // yields null, no name matches and activeWorkbookProxy stays null.
                if (workbook.Name == Application().ActiveWorkbook?.Name)
                {
                    activeWorkbookProxy = proxy;
                }
            }

            // A chart sheet is not a Worksheet, so the cast gives null and the active worksheet
            // stream starts with null.
            var activeSheet = Application().ActiveSheet as Worksheet;
            var activeWorksheetProxy = activeSheet == null
                ? null
                : WorksheetProxiesCache.Items.FirstOrDefault(ws => ws.Name == activeSheet.Name && ws.WorkbookName == activeWorkbookProxy?.Name);
            var activeWindow = Application().ActiveWindow;

            // Windows are identified only by Hwnd; with no active window the stream starts with
            // null.
            _activeWindowProxyStream = new BehaviorSubject<IExcelWindowProxy>(activeWindow == null ? null : new Models.ExcelWindowProxy(activeWindow.Hwnd));
            _activeWorkbookProxyStream = new BehaviorSubject<IWorkbookProxy>(activeWorkbookProxy);
            _activeWorksheetProxyStream = new BehaviorSubject<IWorksheetProxy>(activeWorksheetProxy);
            // No workbook has been opened since construction, so this stream starts with null and
            // not with an already open workbook.
            _openedWorkbookProxyStream = new BehaviorSubject<IWorkbookProxy>(null);

            AttachEvents(Application(), true);
        }

        private void AttachEvents(Application application, bool attach)
        {
            if (attach)
            {
                application.WorkbookOpen += OnWorkbookOpen;
                application.WorkbookActivate += OnWorkbookActivate;
                application.WorkbookBeforeClose += OnWorkbookBeforeClose;
                application.WorkbookAfterSave += OnWorkbookAfterSave;
                application.WorkbookNewSheet += OnWorkbookNewSheet;
                application.SheetActivate += OnSheetActivate;
                application.SheetDeactivate += OnSheetDeactivate;
                application.SheetBeforeDelete += OnSheetBeforeDelete;
                application.WindowActivate += OnWindowActivate;
            }
            else
            {
                application.WorkbookOpen -= OnWorkbookOpen;
                application.WorkbookActivate -= OnWorkbookActivate;
                application.WorkbookBeforeClose -= OnWorkbookBeforeClose;
                application.WorkbookAfterSave -= OnWorkbookAfterSave;
                application.WorkbookNewSheet -= OnWorkbookNewSheet;
                application.SheetActivate -= OnSheetActivate;
                application.SheetDeactivate -= OnSheetDeactivate;
                application.SheetBeforeDelete -= OnSheetBeforeDelete;
                application.WindowActivate -= OnWindowActivate;
            }
        }

        /// <summary>
        /// Detaches from the application's events (not from the finalizer: the application may be
        /// gone by then) and completes the streams.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            _disposed = true;
            // On the finalizer path only the flag is set; the managed subjects and caches are left
            // alone.
            if (!disposing)
            {
                return;
            }

            // Handlers are removed before the subjects are disposed, because a handler that
            // publishes to a disposed BehaviorSubject would get an ObjectDisposedException.
            if (ExcelDna.Integration.ExcelDnaUtil.Application is Application application)
            {
                AttachEvents(application, false);
            }

            _activeWindowProxyStream.Dispose();
            _activeWorkbookProxyStream.Dispose();
            _activeWorksheetProxyStream.Dispose();
            _openedWorkbookProxyStream.Dispose();
            WorkbookProxiesCache.Dispose();
            WorksheetProxiesCache.Dispose();
        }
    }
}
