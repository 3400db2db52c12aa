/*
 * Keeps one Excel custom task pane hosting an ExcelToolbar for each Excel window, keyed by that
 * window's handle. Show creates panes lazily and stores them in a dictionary; Hide, IsVisible,
 * IsEnabled and Connection later look them up there. Each pane's visibility change is forwarded
 * both as an event and on an observable stream, and toolbar refresh clicks are re-raised as this
 * manager's own event. Subscriptions to the active-window and workbook-collection streams hide the
 * pane of any window that no longer holds a workbook.
 */
using ExcelDna.Integration.CustomUI;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;
using System.Windows.Threading;

using DynamicData;

using Dorrilia.Plugins.Logging.LoggingProxy.Interfaces;
using Dorrilia.Plugins.Excel.GUI.Interfaces;
using Dorrilia.Plugins.Excel.GUI.UserControls;
using Dorrilia.Plugins.Excel.GUI.Modules;
using Dorrilia.Integrations.Connection;
using Dorrilia.Spreadsheet.Excel.Connection;
using Dorrilia.Spreadsheet.Excel.Interfaces;
using Dorrilia.CoreLib.Interfaces;

namespace Dorrilia.Plugins.Excel.GUI
{
    public class ExcelTaskPaneManager : IExcelTaskPaneManager
    {
        public event TaskpaneVisiblityChangedEvent OnTaskpaneVisiblityChanged;

        public event OnRefreshedClickedEvent RefreshedClickedEvent;
        #region IExcelTaskPaneManager Members

        /// <summary>
        /// Maps keys of the form PageSelectorToolbar(handle) to their panes. Entries are added only
        /// by CreateTaskPane.
        /// </summary>
        private Dictionary<string, CustomTaskPane> _createdPanes = new Dictionary<string, CustomTaskPane>();
        private DorriliaConnection _connection;
        private bool _enabled;

        /// <summary>
        /// Receives each pane's new visibility after a visible-state change and is exposed
        /// read-only through IsVisibleStream.
        /// </summary>
        private Subject<bool> _isVisibleStream = new Subject<bool>();
        private readonly Dispatcher _uiDispatcher;
        private IExcelConnection _excelInstance;
        private readonly IReactiveMessageQueue _messageQueue;

        private static ILoggingProxy _log = new LoggingFactory<ExcelTaskPaneManager>().Create();

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public ExcelTaskPaneManager(IExcelConnection excelConnection, IReactiveMessageQueue messageQueue,
            Spreadsheet.Interfaces.IWorkbookProxyRepository workbookProxyRepository, IWindowTracker windowTracker)
        {
            _excelInstance = excelConnection;
            _messageQueue = messageQueue;
            // Captures the dispatcher of the constructing thread, which the Connection setter
            // later uses to marshal toolbar updates.
            _uiDispatcher = Dispatcher.CurrentDispatcher;

            // This subscribes through the ExcelToolbar type, so a click on any pane's toolbar
            // reaches this manager and is re-raised with the manager as sender.
            ExcelToolbar.RefreshedClickedEvent += new OnRefreshedClickedEvent(ExcelToolbar_RefreshedClickedEvent);

            // An empty window value is ignored. For a new active window, the code checks whether
            // that window still holds a workbook.
            windowTracker.ActiveWindowStream.Subscribe(g =>
            {
                if (g.HasValue)
                {
                    CheckForNoWorkbooks(workbookProxyRepository, windowTracker, g.Value);
                }
            });

            // Update buttons if the active window changes and no workbooks are open
            workbookProxyRepository.GetWorkbookProxyCollectionChangesStream()
                .Subscribe(o =>
                {
                    // Any change to the workbook collection rechecks the current active window.
                    // For example, closing the last workbook shown in a window hides that window's
                    // pane.
                    if (windowTracker.ActiveWindow.HasValue)
                    {
                        CheckForNoWorkbooks(workbookProxyRepository, windowTracker, windowTracker.ActiveWindow.Value);
                    }
                });
        }

        /// <summary>
        /// Hides the pane of the given window when no workbook proxy lists that window's handle.
        /// For example, handle 4242 gives the key "PageSelectorToolbar(4242)". Nothing happens if
        /// the handle cannot be resolved or no pane exists for it.
        /// </summary>
        private void CheckForNoWorkbooks(Spreadsheet.Interfaces.IWorkbookProxyRepository workbookProxyRepository, IWindowTracker windowTracker, Guid activeWindowGuid)
        {
            if (windowTracker.TryGetWindowHandle(activeWindowGuid, out var windowHandle))
            {
                // Both collections are copied with ToArray before they are scanned.
                if (workbookProxyRepository.WorkbookProxies.ToArray().Any(wb => wb.WindowHandles.ToArray().Contains(windowHandle)) == false)
                {
                    CustomTaskPane pane = FindTaskPaneFromExistingTaskPaneList(GetTaskPaneKey(windowHandle));

                    if (pane != null)
                    {
                        pane.Visible = false;
                    }
                }
            }
        }

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        private void ExcelToolbar_RefreshedClickedEvent(object sender)
        {
            RefreshedClickedEvent?.Invoke(this);
        }

        private CustomTaskPane CreateTaskPane(string taskPaneKey)
        {
            CustomTaskPane ctp = CustomTaskPaneFactory.CreateCustomTaskPane(typeof(ExcelToolbar), "Dorrilia");
            ctp.DockPosition = MsoCTPDockPosition.msoCTPDockPositionTop;
            // Every created pane's VisibleStateChange goes to one handler, which reads the
            // visibility from whichever pane raised it.
            ctp.VisibleStateChange += TaskPane_VisibleStateChange;

            ExcelToolbar ctrl = (ExcelToolbar)ctp.ContentControl;
            // The height scales with the toolbar's DpiY as 7 plus DpiY times 68, truncated. For
            // example, a DpiY of 1.0 gives 75 and a DpiY of 1.5 gives 109.
            ctp.Height = 7 + (int)(ctrl.DpiY * 68);

            // The indexer assignment replaces any pane already stored under the same key.
            _createdPanes[taskPaneKey] = ctp;
            return ctp;
        }

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        private void TaskPane_VisibleStateChange(CustomTaskPane CustomTaskPaneInst)
        {
            OnTaskpaneVisiblityChanged?.Invoke(CustomTaskPaneInst.Visible);
            _isVisibleStream.OnNext(CustomTaskPaneInst.Visible);
        }

        public bool IsVisible
        {
            get
            {
                try
                {
                    // Returns false while Excel is not ready, because building the key needs the
                    // current window handle. Any exception is logged and reported as not visible.
                    if (_excelInstance == null || !_excelInstance.IsReady)
                        return false;
                    CustomTaskPane pane = FindTaskPaneFromExistingTaskPaneList(GetTaskPaneKey());
                    return pane != null && pane.Visible;
                }
                catch (Exception ex)
                {
                    _log.Error("ExcelTaskPaneManager.IsVisible: " + ex.Message);
                    return false;
                }
            }
        }

        public bool IsEnabled
        {
            get { return _enabled; }
            set
            {
                _enabled = value;
                // Applies the flag to each stored pane's toolbar, not only the active one.
                // Failures are logged per pane, so one failing pane does not stop the rest.
                foreach (var pair in _createdPanes)
                {
                    try
                    {
                        CustomTaskPane ctp = pair.Value;
                        if (ctp == null) continue;
                        ExcelToolbar ctrl = (ExcelToolbar)ctp.ContentControl;
                        ctrl.IsEnabled = _enabled;
                    }
                    catch (Exception ex)
                    {
                        _log.Error("ExcelTaskPaneManager.IsENeabled: " + ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when no pane has been created for the key.
        /// </summary>
        CustomTaskPane FindTaskPaneFromExistingTaskPaneList(string taskPaneKey)
        {
            if (_createdPanes.ContainsKey(taskPaneKey))
            {
                return _createdPanes[taskPaneKey];
            }

            return null;

        }

        public IObservable<bool> IsVisibleStream
        {
            get { return _isVisibleStream; }
        }

        public void Show()
        {
            if (_excelInstance == null || !_excelInstance.IsReady)
                return;

            var currentTaskPaneKey = GetTaskPaneKey();
            CustomTaskPane pane = FindTaskPaneFromExistingTaskPaneList(currentTaskPaneKey);

            // We still have nothing so we have to create the pane
            // this occurs the first time this is invoked or when switching the active workbook
            // within the Excel Application context
            if (pane == null)
            {
                pane = CreateTaskPane(currentTaskPaneKey);
            }

            if (pane == null)
            {
                return;
            }

            // Each Show pushes the current connection and enabled state again, so a pane created
            // after those were set still receives them.
            ExcelToolbar ctrl = (ExcelToolbar)pane.ContentControl;
            ctrl.Connection = Connection;
            ctrl.IsEnabled = IsEnabled;
            pane.Visible = true;
        }

        /// <summary>
        /// Uses the handle of the window Excel currently reports, so Show, Hide, IsVisible and
        /// Connection act only on the active window's pane.
        /// </summary>
        private string GetTaskPaneKey()
        {
            // Each Excel window gets its own task pane instance
            return GetTaskPaneKey(_excelInstance.WindowsHandle);
        }

        private string GetTaskPaneKey(long windowsHandle)
        {
            // Each Excel window gets its own task pane instance
            return $"PageSelectorToolbar({windowsHandle})";
        }

        /// <summary>
        /// Does nothing if Excel is not ready or the active window has no pane yet, and it never
        /// creates a pane.
        /// </summary>
        public void Hide()
        {
            if (_excelInstance == null || !_excelInstance.IsReady)
                return;

            CustomTaskPane pane = FindTaskPaneFromExistingTaskPaneList(GetTaskPaneKey());

            if (pane != null)
            {
                pane.Visible = false;
            }
        }



        public DorriliaConnection Connection
        {
            private get { return _connection; }
            set
            {
                // Assigning the same reference again is a no-op, so no UI update follows.
                if (_connection == value)
                    return;
                _connection = value;

                CustomTaskPane pane = FindTaskPaneFromExistingTaskPaneList(GetTaskPaneKey());

                // Only the active window's pane is updated here. Panes of other windows receive
                // the connection the next time Show runs for them.
                if (pane == null) return;

                var host = (ExcelToolbar)pane.ContentControl;

                // ensure that this is executed on the UI thread to avoid access violation exceptions
                // COM model does not allow Main Thread grid access from worker threads
                // all excel operations must occur on the Main Thread
                if (_uiDispatcher.CheckAccess())
                {
                    host.Connection = _connection;
                }
                else
                {
                    // Invoke blocks the calling thread until the UI thread has applied the
                    // assignment.
                    _uiDispatcher.Invoke(() => host.Connection = _connection);
                }
            }
        }

        #endregion
    }
}
