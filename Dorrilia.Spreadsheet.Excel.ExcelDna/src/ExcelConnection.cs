/*
 * ExcelConnection links the add-in to the running Excel instance through two channels: the COM
 * Interop object model held in the static Application property, and ExcelDna C API calls made with
 * XlCall.Excel. Most C API work goes through ExecuteAsync, which runs a delegate at once when
 * already on Excel's macro thread and otherwise queues it as a macro and awaits a
 * TaskCompletionSource. WithActiveWorkbook, WithoutScreenUpdates, WithoutCalculations and
 * CaptureSelection are reference-counted scopes on static counters, so nested scopes change Excel
 * state only at the outermost entry and the last dispose. Interop workbook and sheet events are
 * turned into name-based events and a stream of changed ranges, and callers' zero-based vectors
 * and rectangles are converted to ExcelReference bounds or one-based Cells indexes.
 */
namespace Dorrilia.Spreadsheet.Excel.ExcelDna
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Linq;
    using System.Reactive.Concurrency;
    using System.Reactive.Disposables;
    using System.Reactive.Linq;
    using System.Reactive.Subjects;
    using System.Reactive.Threading.Tasks;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;

    using Dorrilia.CoreLib;
    using Dorrilia.CoreLib.Linq2d;
    using Dorrilia.CoreLib.Maths2d;
    using Dorrilia.Plugins.Logging.LoggingProxy.Classes;
    using Dorrilia.Plugins.Logging.LoggingProxy.Interfaces;
    using Dorrilia.Plugins.Logging.ProcessMetrics;
    using Dorrilia.Spreadsheet.Cell;
    using Dorrilia.Spreadsheet.Cell.Styling;
    using Dorrilia.Spreadsheet.Enums;
    using Dorrilia.Spreadsheet.Excel.Connection;
    using Dorrilia.Spreadsheet.Excel.Extensions;
    using Dorrilia.Spreadsheet.Interfaces;
    using Dorrilia.Spreadsheet.Sheet;

    using global::ExcelDna.Integration;

    [SuppressMessage("Maintainability", "CA1506:Avoid excessive class coupling", Justification = "Requires expert team review")]
    [SuppressMessage("Maintainability", "CA1502:Avoid excessive complexity", Justification = "Requires expert team review")]
    public partial class ExcelConnection : IExcelConnection, IDisposable
    {
        /// <summary>
        /// Lazy's default mode is thread-safe, so two threads reading Instance for the first time
        /// at once still run the constructor a single time.
        /// </summary>
        private static readonly Lazy<ExcelConnection> _instance = new Lazy<ExcelConnection>(() => new ExcelConnection());

        /// <summary>
        /// Instance returns one shared connection, built on the first read, so the event
        /// handlers attached in the constructor are attached only once.
        /// </summary>
        public static IExcelConnection Instance => _instance.Value;

        /// <summary>
        /// Application is static and read once when the type is initialised, so every instance
        /// shares the same Interop object; Dispose sets it to null, after which members that guard
        /// with ?. such as IsReady report false and IsApplicationScreenUpdatesEnabled reports true.
        /// </summary>
        protected static Microsoft.Office.Interop.Excel.Application Application { get; private set; } =
                    (Microsoft.Office.Interop.Excel.Application)ExcelDnaUtil.Application;

        /// <summary>
        /// A single static logging proxy, tagged with this type, serves every instance and every
        /// method that reports a failure.
        /// </summary>
        protected static ILoggingProxy _log = new LoggingProxy(
            new ProcessLogGenerator(),
            typeof(ExcelConnection));

        /// <summary>
        /// Adding this shift to offset plus size gives the inclusive last cell of a block: offset
        /// (2,4) with size (3,2) ends at (4,5), not at (5,6).
        /// </summary>
        protected ImmutableVector vstoSizeShift = new ImmutableVector(-1, -1);

        /// <summary>
        /// Static single-permit gate taken by the outermost WithActiveWorkbook entry and released
        /// only when the last nested scope is disposed, so one such scope runs at a time across all
        /// instances.
        /// </summary>
        private static readonly SemaphoreSlim readLock = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Per-instance gate for WithoutInteraction; its Wait blocks the calling thread, so a
        /// second caller stays blocked until the first scope is disposed.
        /// </summary>
        private SemaphoreSlim _withoutInteractionLock = new SemaphoreSlim(1);
        /// <summary>
        /// Holds the active window caption captured by the outermost WithActiveWorkbook; while it
        /// is not null, ExecuteAsync reactivates this workbook before running each delegate, and it
        /// goes back to null on the last dispose.
        /// </summary>
        private string supposedlyActiveWorkbookName;
        /// <summary>
        /// Set by WorkbookBeforeClose and cleared by WorkbookOpen, WorkbookActivate and every
        /// WorkbookDeactivate branch, so WorkbookDeactivate can tell whether the workbook being
        /// deactivated is the one being closed.
        /// </summary>
        private Microsoft.Office.Interop.Excel.Workbook _closingWB;

        /// <summary>
        /// Fed by the SheetChange handler with the sheet name and the Interop range that changed;
        /// each SubscribeToSheetChanges call adds its own subscriber that filters this stream by
        /// sheet name.
        /// </summary>
        private readonly Subject<(string sheetName, Microsoft.Office.Interop.Excel.Range changedRange)>
            _sheetChangedRangesStream = new Subject<(string, Microsoft.Office.Interop.Excel.Range)>();
        /// <summary>
        /// Both codes are uint so the hex literals, whose top bit is set, fit without a cast;
        /// IsRetry compares the exception's ErrorCode against them after casting it to uint.
        /// </summary>
        private const uint RPC_E_SERVERCALL_RETRYLATER = 0x8001_010A;
        private const uint VBA_E_IGNORE = 0x800A_C472;

        /// <summary>
        /// Win32 call that reports the id of the process owning a window; GetProcessID uses it with
        /// Excel's main window handle.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        private static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint lpdwProcessId);

        /// <summary>
        /// The constructor is protected, so the shared connection is obtained through Instance,
        /// whose Lazy runs this body once; its only step is AttachVstoEvents.
        /// </summary>
        protected ExcelConnection()
        {
            AttachVstoEvents();
        }

        /// <summary>
        /// Static nesting counters: the screen-update count drives WithoutScreenUpdates and the
        /// entries count drives WithActiveWorkbook, so nested scopes from any instance share them.
        /// </summary>
        private static int _disableScreenUpdateCount = 0;
        private static int _withActiveWorkbookEntriesCount = 0;

        /// <summary>
        /// A valid sheet name has 1 to 31 characters and none of backslash, slash, question mark,
        /// asterisk, square brackets or colon; "Q1/Q2" fails on the slash and an empty string fails
        /// the length test.
        /// </summary>
        private bool IsValidSheetName(string name)
        {
            return name.Length >= 1 && name.Length <= 31 && name.IndexOfAny("\\/?*[]:".ToCharArray()) == -1;
        }

        /// <summary>
        /// A valid name starts with a letter and continues with letters, digits or underscores, up
        /// to 255 characters in all: "Total_1" passes, while "_Total" and "A.B" fail; an empty
        /// string fails the length test before name[0] is read.
        /// </summary>
        private bool IsValidNamedRangeName(string name)
        {
            return name.Length >= 1 && name.Length <= 255 && char.IsLetter(name[0])
                && name.Skip(1).All(character => char.IsLetterOrDigit(character) || character == '_');
        }

        /// <summary>
        /// Synchronous Interop version of reactivating the captured workbook, still called by the
        /// sheet custom-property methods; it does nothing when no name was captured or that
        /// workbook is already active.
        /// </summary>
        [Obsolete("Use SetActiveWorkbookExcelDNA")]
        private void SetActiveWorkbook()
        {
            if (supposedlyActiveWorkbookName != null)
            {
                if (supposedlyActiveWorkbookName != Application.ActiveWorkbook?.Name)
                {
                    // Workbooks opened in Protected View are not in Application.Workbooks, so
                    // their workbooks are appended from ProtectedViewWindows before searching by
                    // name; the first match is activated and no match leaves the active workbook
                    // unchanged.
                    var supposedlyActiveWB = Application
                        .Workbooks
                        .Cast<Microsoft.Office.Interop.Excel.Workbook>()
                        .Concat(Application.ProtectedViewWindows.Cast<Microsoft.Office.Interop.Excel.ProtectedViewWindow>().Select(x => x.Workbook))
                        .Where(wb => wb.Name == supposedlyActiveWorkbookName)
                        .FirstOrDefault();
                    if (supposedlyActiveWB != null)
                    {
                        ActivateWorkbook(supposedlyActiveWB);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true once the captured workbook has been activated through the C API and false
        /// when WithActiveWorkbook has not captured a name; ExecuteAsync awaits this before running
        /// its delegate.
        /// </summary>
        private async Task<bool> SetActiveWorkbookExcelDNA()
        {
            if (supposedlyActiveWorkbookName != null)
            {
                await SetActiveWorkbookAsync(supposedlyActiveWorkbookName);
                return true;
            }
            return false;

        }

        /// <summary>
        /// Excel's main window handle is passed to GetWindowThreadProcessId, whose out value is the
        /// owning process id, cast to int for Process.GetProcessById.
        /// </summary>
        private int GetProcessID(Microsoft.Office.Interop.Excel.Application application)
        {
            var hwnd = application.Hwnd;
            GetWindowThreadProcessId(new IntPtr(hwnd), out var processID);
            return (int)processID;
        }

        /// <summary>
        /// Ends the Excel process outright through its process id; Dispose uses this when the COM
        /// reference count cannot be brought to zero.
        /// </summary>
        private void KillApplicationProcess(Microsoft.Office.Interop.Excel.Application application)
        {
            var processId = GetProcessID(application);
            Process process = Process.GetProcessById(processId);
            process.Kill();
        }

        /// <summary>
        /// These ISheet overloads pass only sheet.Name on to the string versions, which look the
        /// sheet up in the active workbook, so sheet.WorkbookName is not used here.
        /// </summary>
        public Task<ExcelVisibility?> GetVisibility(ISheet sheet)
        {
            return GetVisibility(sheet.Name);
        }

        public Task<bool> SetVisibility(ISheet sheet, ExcelVisibility visibility)
        {
            return SetVisibility(sheet.Name, visibility);
        }

        public Task<System.Drawing.Color> GetSheetTabColor(ISheet sheet)
        {
            return GetSheetTabColor(sheet.Name);
        }

        public Task<bool> SetSheetTabColor(ISheet sheet, System.Drawing.Color color)
        {
            return SetSheetTabColor(sheet.Name, color);
        }

        public Task<int> GetSheetIndex(ISheet sheet)
        {
            return GetSheetIndex(sheet.Name);
        }

        /// <summary>
        /// A new CultureInfo is built on every read from Excel's user-interface language id, so it
        /// follows the language Excel shows rather than the thread's culture.
        /// </summary>
        public static CultureInfo Culture
        {
            get
            {
                return new CultureInfo(Application.LanguageSettings.LanguageID[Microsoft.Office.Core.MsoAppLanguageID.msoLanguageIDUI]);
            }
        }

        /// <summary>
        /// ErrorCode is a signed int, so these HRESULTs arrive negative: 0x8001010A is -2147417846
        /// as an int, and the uint cast restores the bit pattern so it equals the constant.
        /// </summary>
        private static bool IsRetry(COMException e)
        {
            var code = (uint)e.ErrorCode;
            // https://msdn.microsoft.com/en-us/library/ms228772.aspx
            if (code == RPC_E_SERVERCALL_RETRYLATER || code == VBA_E_IGNORE)
            {
                /* Excel may be busy and the work can't be completed (Exception from HRESULT: 0x800AC472)
                 * or Excel may have rejected a call from an external application (Exception from HRESULT: 0x8001010A)
                 * As long as users do not modify the cell the command is waiting on, we can simply wait and try again.
                */
                return true;
            }

            return false;
        }

        /// <summary>
        /// Events raised by the private _application_ handlers below, each carrying a sheet or
        /// workbook name rather than the Interop object.
        /// </summary>
        public virtual event WorksheetEvent OnSheetActivated;
        public virtual event WorksheetEvent OnSheetDeactivated;
        public virtual event WorksheetEvent OnSheetDeleted;

        public virtual event WorkbookEvent OnWorkbookOpened;
        public virtual event WorkbookEvent OnWorkbookClosed;
        public virtual event WorkbookEvent OnWorkbookActivate;
        public virtual event WorkbookEvent OnWorkbookDeactivated;
        public virtual event WorkbookEvent OnWorkbookBeforeSave;
        public virtual event WorkbookEvent OnAllWorkbooksClosed;
        public virtual event WorkbookEvent OnWindowActivated;
        public virtual event WorkbookEvent OnSheetChange;

        #region Window-handle listener

        /// <summary>
        /// Enumerated lazily: each enumeration reads ExcelDnaUtil.Application afresh, not the
        /// static Application, and yields the Hwnd of every open Excel window.
        /// </summary>
        public IEnumerable<long> WindowHandles
        {
            get
            {
                foreach (Microsoft.Office.Interop.Excel.Window window in ((Microsoft.Office.Interop.Excel.Application)ExcelDnaUtil.Application).Windows)
                {
                    yield return window.Hwnd;
                }
            }
        }

        /// <summary>
        /// Yields the handles of every window of the workbook whose Name equals workbookName
        /// exactly; a name with no match yields nothing.
        /// </summary>
        public IEnumerable<long> GetWorkbookWindowsHandle(string workbookName)
        {
            var workbooks = Application.Workbooks;
            foreach (Microsoft.Office.Interop.Excel.Workbook wb in workbooks)
            {
                if (workbookName == wb.Name)
                {
                    foreach (Microsoft.Office.Interop.Excel.Window wd in wb.Windows)
                    {
                        yield return wd.Hwnd;
                    }
                }
            }
        }

        #endregion

        #region VSTO event listeners

        /// <summary>
        /// Each handler turns the Interop sheet object into a name through GetName and raises the
        /// matching event; the null-conditional Invoke means no subscriber is needed.
        /// </summary>
        private void _application_SheetBeforeDelete(object Sh)
        {
            OnSheetDeleted?.Invoke(this, GetName(Sh));
        }

        private void _application_SheetDeactivate(object Sh)
        {
            OnSheetDeactivated?.Invoke(this, GetName(Sh));
        }

        private void _application_SheetActivate(object Sh)
        {
            OnSheetActivated?.Invoke(this, GetName(Sh));
        }

        /// <summary>
        /// The name-based event is raised before the range is pushed to the stream, so
        /// OnSheetChange subscribers run before SubscribeToSheetChanges observers.
        /// </summary>
        private void _application_SheetChange(object Sh, Microsoft.Office.Interop.Excel.Range target)
        {
            var sheetName = GetName(Sh);
            OnSheetChange?.Invoke(this, sheetName);
            _sheetChangedRangesStream.OnNext((sheetName, target));
        }

        /// <summary>
        /// Returns an observer whose own subject emits one vector per changed cell of the given
        /// sheet, in the column-then-row order GetCells produces, wrapped with the subscription to
        /// the shared stream.
        /// </summary>
        public ISheetChangeObserver SubscribeToSheetChanges(string sheetName)
        {
            var cellChangesStream = new Subject<ImmutableVector>();

            // The callback runs on whatever thread raises the Interop SheetChange event, so
            // GetCells' COM reads also happen on that thread.
            var subscription = _sheetChangedRangesStream.Subscribe(o =>
            {
                // Sheet names are compared with ordinal string equality, so a difference in case
                // means the change is ignored.
                if (sheetName != o.sheetName)
                {
                    return;
                }

                foreach (var cell in GetCells(o.changedRange))
                {
                    cellChangesStream.OnNext(cell);
                }
            });

            return new SheetChangeObserver(subscription, cellChangesStream);
        }

        /// <summary>
        /// Walks each area of a possibly non-contiguous range row by row, yielding (column, row)
        /// vectors in the one-based numbering Interop Range.Row and Range.Column use, then repeats
        /// for the range's dependents; a 2x2 area at B2 yields (2,2), (3,2), (2,3), (3,3).
        /// </summary>
        IEnumerable<ImmutableVector> GetCells(Microsoft.Office.Interop.Excel.Range range)
        {
            foreach (Microsoft.Office.Interop.Excel.Range area in range.Areas)
            {
                // The row and column lists are built once per area so Rows.Count and Columns.Count
                // are read once rather than on every inner step.
                var rows = Enumerable.Range(area.Row, area.Rows.Count).ToList();
                var columns = Enumerable.Range(area.Column, area.Columns.Count).ToList();

                foreach (var row in rows)
                {
                    foreach (var column in columns)
                    {
                        yield return new ImmutableVector(column, row);
                    }
                }
            }

            // Reading Dependents throws when no cell depends on the range; TryGetComObject turns
            // that into false and enumeration ends after the changed cells.
            if (!TryGetComObject<Microsoft.Office.Interop.Excel.Range>(() => range.Dependents, out var dependent))
            {
                yield break;
            }

            // Recursion passes the dependent range back through GetCells, so cells that depend on
            // those dependents are yielded too whenever their Dependents read succeeds.
            foreach (var cell in GetCells(dependent))
            {
                yield return cell;
            }
        }

        /// <summary>
        /// Runs the getter and returns true only when it returns a non-null object of type T; any
        /// exception, or a result of another type, yields false with result null.
        /// </summary>
        bool TryGetComObject<T>(Func<object> comObject, out T result)
            where T : class
        {
            result = null;

            try
            {
                result = comObject() as T;
                return result != null;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// A null workbook is reported as an empty name so subscribers always get a string.
        /// </summary>
        private void _application_WindowActivate(Microsoft.Office.Interop.Excel.Workbook Wb, Microsoft.Office.Interop.Excel.Window Wn)
        {
            OnWindowActivated?.Invoke(this, Wb == null ? string.Empty : Wb.Name);
        }

        /// <summary>
        /// Remembers the workbook about to close for WorkbookDeactivate; Cancel is left as it is
        /// and OnWorkbookClosed is raised before the close takes place.
        /// </summary>
        private void _application_WorkbookBeforeClose(Microsoft.Office.Interop.Excel.Workbook Wb, ref bool Cancel)
        {
            _closingWB = Wb;
            OnWorkbookClosed?.Invoke(this, Wb == null ? string.Empty : Wb.Name);
        }

        /// <summary>
        /// Opening a workbook clears any remembered closing workbook, so a later deactivate is not
        /// treated as the last one closing.
        /// </summary>
        private void _application_WorkbookOpen(Microsoft.Office.Interop.Excel.Workbook Wb)
        {
            _closingWB = null;
            OnWorkbookOpened?.Invoke(this, Wb == null ? string.Empty : Wb.Name);
        }

        /// <summary>
        /// Activating a workbook clears any remembered closing workbook for the same reason as
        /// WorkbookOpen.
        /// </summary>
        private void _application_WorkbookActivate(Microsoft.Office.Interop.Excel.Workbook Wb)
        {
            _closingWB = null;
            OnWorkbookActivate?.Invoke(this, Wb == null ? string.Empty : Wb.Name);
        }

        /// <summary>
        /// Only closing the last open workbook gets past the early returns: with _closingWB equal
        /// to Wb and Workbooks.Count at most 1, OnAllWorkbooksClosed and then OnWorkbookDeactivated
        /// are raised, and every other case only clears _closingWB or returns.
        /// </summary>
        private void _application_WorkbookDeactivate(Microsoft.Office.Interop.Excel.Workbook Wb)
        {
            // Create a dummy if it's a closing workbook
            if (_closingWB == null)
            {
                return;
            }
            else if (_closingWB != Wb)
            {
                _closingWB = null; //forget the dummy as it wasn't closed
                return;
            }
            else if (Application.Workbooks.Count > 1)
            {
                _closingWB = null; //forget the dummy as there are more than one workbook
                return;
            }
            else if (_closingWB == Wb && Application.Workbooks.Count <= 1)
            {
                _closingWB = null; //forget the dummy and the closing workbook as it was actually closed
                OnAllWorkbooksClosed?.Invoke(this, Wb.Name);
            }

            // OnWorkbookDeactivated is reached only through the last branch above, since every
            // earlier branch returns.
            OnWorkbookDeactivated?.Invoke(this, Wb == null ? string.Empty : Wb.Name);
        }

        private void _application_WorkbookBeforeSave(Microsoft.Office.Interop.Excel.Workbook Wb, bool SaveAsUI, ref bool Cancel)
        {
            OnWorkbookBeforeSave?.Invoke(this, Wb == null ? string.Empty : Wb.Name);
        }
        #endregion

        /// <summary>
        /// Activates the first open workbook whose Name matches exactly; false when none matches or
        /// when enumerating or activating throws.
        /// </summary>
        public bool ActivateWorkbook(string workbookName)
        {
            try
            {
                foreach (Microsoft.Office.Interop.Excel.Workbook wb in Application.Workbooks)
                {
                    if (wb.Name == workbookName)
                    {
                        return ActivateWorkbook(wb);
                    }
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Any exception from Workbook.Activate is swallowed and reported as false.
        /// </summary>
        public bool ActivateWorkbook(Microsoft.Office.Interop.Excel.Workbook workbook)
        {
            try
            {
                workbook.Activate();
                return true;
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Attempts to create a backup (saveas) FileBackupPath, save the original file names and return the result as a boolean.
        /// </summary>
        /// <param name="fileBackupPath">The filepath of the backup file.</param>
        public bool TryCreateBackupWithSaveActiveWorkbook(string fileBackupPath)
        {
            try
            {
                // An unsaved workbook has an empty FullName, and a backup path equal to the
                // current one would overwrite the file it copies, so both cases return false
                // before anything is saved.
                var originalWorkbook = Application.ActiveWorkbook;
                var originalPath = originalWorkbook?.FullName;
                if (string.IsNullOrEmpty(originalPath) || originalPath == fileBackupPath)
                {
                    // FullName is an empty string for unsaved file, but reset path
                    // File is identical, no need to backup
                    return false;
                }

                // After the first SaveAs the workbook is tied to the backup file, so the second
                // SaveAs to originalPath is what ties it back to its own file; without it later
                // saves would go to the backup.
                originalWorkbook.SaveAs(fileBackupPath);
                originalWorkbook.SaveAs(originalPath);
                return true;
            }
            catch (Exception ex)
            {
                // Any failure, including one in the second SaveAs, is logged and the method
                // returns false.
                _log.Error($"TryCreateBackupWithSaveActiveWorkbook failed with {ex.Message}");
                // Backup failed
            }
            return false;
        }

        [SuppressMessage("Maintainability", "CA1506:Avoid excessive class coupling")]
        public virtual async Task<IDisposable> WithActiveWorkbook()
        {
            // Only the call that raises the count from 0 to 1 captures the workbook and takes
            // readLock; nested calls just add to the count, so the same flow can nest scopes
            // without waiting on itself.
            if (Interlocked.Increment(ref _withActiveWorkbookEntriesCount) == 1)
            {
                // The active window's caption is taken as the workbook name; ExecuteAsync later
                // passes it to SetActiveWorkbookAsync so queued work runs against this workbook
                // even if the user switches.
                supposedlyActiveWorkbookName = Application.ActiveWindow?.Caption.ToString();
                // Yielding first lets the caller continue before the possibly long wait on
                // readLock begins.
                await System.Threading.Tasks.Task.Yield();
                await readLock.WaitAsync();
            }

            // Only the dispose that brings the count back to 0 clears the captured name and
            // releases readLock, so disposing an inner scope leaves the outer one in force.
            return Disposable.Create(() =>
            {
                if (Interlocked.Decrement(ref _withActiveWorkbookEntriesCount) == 0)
                {
                    supposedlyActiveWorkbookName = null;
                    readLock.Release();
                }
            });
        }

        [SuppressMessage("Maintainability", "CA1502:Avoid excessive complexity", Justification = "Requires expert team review")]
        public List<object[]> GetAutoFilters(ISheet sheet)
        {
            // Returns null when the sheet has no AutoFilter, otherwise one three-slot array per
            // filter column in column order: criteria 1, then operator and criteria 2 when the
            // operator is set.
            var workSheet = Application.Workbooks[sheet.WorkbookName].Sheets[sheet.Name] as Microsoft.Office.Interop.Excel.Worksheet;
            var filters = workSheet.AutoFilter?.Filters;
            if (filters == null)
            {
                return null;
            }

            var returnedFilters = new List<object[]>();
            // Interop Filters is one-based, so the loop runs 1..Count; filters is known non-null
            // here.
            for (var index = 1; index <= filters?.Count; index++)
            {
                var filter = filters[index];
                if (filter.On)
                {
                    var setOfFilters = new object[3];
                    setOfFilters[0] = filter.Criteria1;
                    // Reading Criteria2 can throw for some operators; the catch keeps criteria 1
                    // and, if it was stored before the throw, the operator.
                    if (filter.Operator != 0)
                    {
                        try
                        {
                            setOfFilters[1] = filter.Operator;
                            setOfFilters[2] = filter.Criteria2;
                        }
                        catch (Exception) { }
                    }

                    returnedFilters.Add(setOfFilters);
                }
                else
                {
                    // Inactive columns still add an array of three nulls, so list index i always
                    // matches filter i + 1.
                    returnedFilters.Add(new object[3]);
                }
            }
            return returnedFilters;
        }

        public bool RemoveAutoFilters(ISheet sheet)
        {
            try
            {
                // ShowAllData clears the filter criteria while keeping the AutoFilter; a sheet
                // without one does nothing and still returns true, and any exception, such as an
                // unknown workbook or sheet, gives false.
                var workSheet = Application.Workbooks[sheet.WorkbookName].Sheets[sheet.Name] as Microsoft.Office.Interop.Excel.Worksheet;
                workSheet.AutoFilter?.ShowAllData();
                return true;
            }
            catch
            {
                return false;
            }
        }

        public async Task<bool> SetActiveCellPositionAsync(ISheet sheet, int x, int y)
        {
            try
            {
                // The sheet is activated by its full name first because the cell is then selected
                // on ActiveSheet, which must be that sheet.
                await SetActiveSheet(sheet.FullName);
                var workSheet = (Application.ActiveSheet as Microsoft.Office.Interop.Excel.Worksheet);
                ((Microsoft.Office.Interop.Excel.Range)workSheet.Cells[y + 1, x + 1]).Select();
                return true;
            }
            catch
            {
                _log.Error("ExcelConnection.VSTO SetActiveCellPositionAsync: failed to set active cell position");
                return false;
            }
        }

        public virtual Task<bool> SetCellFormulas(ISheet sheet, int x, int y, int width, int height, object[,] formulas)
        {
            // Checks run before any Excel call: non-negative origin and a formulas array whose
            // second dimension equals width and first equals height.
            if (sheet == null) { throw new ArgumentNullException(nameof(sheet)); }
            if (x < 0) { throw new ArgumentException($"{nameof(x)} cannot be less than 0"); }
            if (y < 0) { throw new ArgumentException($"{nameof(y)} cannot be less than 0"); }
            if (formulas == null) { throw new ArgumentNullException(nameof(formulas)); }
            if (width != formulas.GetLength(1)) { throw new ArgumentException($"{nameof(width)} must be the same as the formula array"); }
            if (height != formulas.GetLength(0)) { throw new ArgumentException($"{nameof(height)} must be the same as the formula array"); }

            async Task<bool> SetCellFormulasOnExcel()
            {
                using (await WithoutCalculations())
                using (await WithoutScreenUpdates())
                {
                    var workSheet = Application.Workbooks[sheet.WorkbookName].Sheets[sheet.Name] as Microsoft.Office.Interop.Excel.Worksheet;
                    // Corners are read from Cells[y, x] and Cells[y + height - 1, x + width - 1];
                    // with x=1, y=1, width 2, height 3 the range runs from Cells[1,1] to
                    // Cells[3,2], matching a 3x2 array.
                    object topLeftCell = workSheet.Cells[y, x];
                    object bottomLeftCell = workSheet.Cells[y + height - 1, x + width - 1];
                    workSheet.Range[topLeftCell, bottomLeftCell].Formula = formulas;
                }
                return true;
            }

            // ExecuteAsync gets a delegate that itself returns a Task, giving Task<Task<bool>>,
            // and Unwrap flattens that to the Task<bool> callers await.
            return ExecuteAsync(SetCellFormulasOnExcel).Unwrap();
        }
        public virtual Task<bool> SetCellFormulas(ISheet sheet, ImmutableVector position, string[,] formulas)
        {
            if (sheet == null) { throw new ArgumentNullException(nameof(sheet)); }
            if (position.X < 0) { throw new ArgumentException($"{nameof(position.X)} cannot be less than 0"); }
            if (position.Y < 0) { throw new ArgumentException($"{nameof(position.Y)} cannot be less than 0"); }
            if (formulas == null) { throw new ArgumentNullException(nameof(formulas)); }

            // The rectangle starts at position and takes its size from the array: GetColumnCount
            // for width and GetRowCount for height.
            var rectangle = new ImmutableRectangle(position, new ImmutableVector(formulas.GetColumnCount(), formulas.GetRowCount()));
            async Task<bool> SetCellFormulasOnExcel()
            {
                using (await WithoutCalculations())
                using (await WithoutScreenUpdates())
                {
                    var workSheet = Application.Workbooks[sheet.WorkbookName].Sheets[sheet.Name] as Microsoft.Office.Interop.Excel.Worksheet;

                    // The range string runs from the offset to offset plus size plus
                    // vstoSizeShift, the inclusive last cell, both written by ToExcelReference.
                    var range = $"{rectangle.Offset.ToExcelReference()}:{(rectangle.Offset + rectangle.Size + vstoSizeShift).ToExcelReference()}";

                    workSheet.Range[range].Formula = formulas;
                }
                return true;
            }

            return ExecuteAsync(SetCellFormulasOnExcel).Unwrap();
        }

        public virtual Task<bool> SetCellFormula(ISheet sheet, ImmutableVector offset, object formula)
        {
            if (sheet == null) { throw new ArgumentNullException(nameof(sheet)); }
            if (offset.X < 0) { throw new ArgumentException($"{nameof(offset.X)} cannot be less than 0"); }
            if (offset.Y < 0) { throw new ArgumentException($"{nameof(offset.Y)} cannot be less than 0"); }
            if (formula == null) { throw new ArgumentNullException(nameof(formula)); }

            async Task<bool> SetCellFormulaOnExcel()
            {
                using (await WithoutCalculations())
                using (await WithoutScreenUpdates())
                {
                    // Offset is zero-based, while Interop Cells is one-based with row first, hence
                    // [Y + 1, X + 1].
                    var workSheet = Application.Workbooks[sheet.WorkbookName].Sheets[sheet.Name] as Microsoft.Office.Interop.Excel.Worksheet;
                    ((Microsoft.Office.Interop.Excel.Range)workSheet.Cells[offset.Y + 1, offset.X + 1]).Formula = formula;
                }
                return true;
            }

            return ExecuteAsync(SetCellFormulaOnExcel).Unwrap();
        }

        public virtual IEnumerable<string> GetAddIns()
        {
            // Lists COM add-ins by Description and Excel add-ins by Name, each followed by " -
            // Launched" or " - Not launched" from Connect or IsOpen respectively.
            var addIndetails = new List<string>();

            foreach (Microsoft.Office.Core.COMAddIn comAddIn in Application.COMAddIns)
            {
                string state = comAddIn.Connect ? "Launched" : "Not launched";
                addIndetails.Add(comAddIn.Description + " - " + state);
            }

            foreach (Microsoft.Office.Interop.Excel.AddIn addIn in Application.AddIns)
            {
                string state = addIn.IsOpen ? "Launched" : "Not launched";
                addIndetails.Add(addIn.Name + " - " + state);
            }
            return addIndetails;
        }

        public virtual bool IsReady
        {
            get
            {
                // A null Application, as after Dispose, reads as not ready.
                return Application?.Ready == true;
            }
        }

        public virtual bool IsEditing
        {
            get
            {
                // When Application is null, ?. gives null, which is not false, so the toggle
                // branch below runs.
                if (Application?.Interactive == false)
                {
                    //currently UI busy but not editing. Setting to false to true here would cause an exception. 
                    return false;
                }
                else
                {
                    try
                    {
                        //check if we're currently editing any cell by toggling Interactive between false and true. 
                        //If set fails, then use is editing a cell...
                        Application.Interactive = false;
                        Application.Interactive = true;
                        return false;
                    }
                    catch (Exception)
                    {
                        return true;
                    }
                }
            }
        }

        public virtual bool IsActiveSheetLocked
        {
            get
            {
                // True only when the active sheet exists and ProtectContents is true; a null
                // active sheet gives false.
                return ((Microsoft.Office.Interop.Excel.Worksheet)Application.ActiveSheet)?.ProtectContents == true;
            }
        }

        public virtual bool IsWorkbookStructureLocked
        {
            get
            {
                // Reads ProtectStructure of the active workbook; no active workbook gives false.
                return (Application.ActiveWorkbook as Microsoft.Office.Interop.Excel.Workbook)?.ProtectStructure == true;
            }
        }

        public Task<string> GetLocalFormulaChoose(ISheet sheet, ImmutableVector position)
        {
            // Finds how the local Excel language spells the CHOOSE function by writing a temporary
            // formula into the given cell, reading it back in local form, and restoring the cell's
            // number format and value.
            async Task<string> GetLocalFormulaChooseOnExcel()
            {
                using (await WithoutCalculations())
                using (await WithoutScreenUpdates())
                {
                    try
                    {
                        var workSheet = Application.Workbooks[sheet.WorkbookName].Sheets[sheet.Name] as Microsoft.Office.Interop.Excel.Worksheet;
                        // dynamic is used so Value2, NumberFormat, Formula and FormulaLocal are
                        // read and written through late binding without casts.
                        dynamic cell = workSheet.Range[position.ToExcelReference()];
                        var cellValue = cell.Value2;
                        var cellNumberFormat = cell.NumberFormat;

                        // The cell is set to General first because a cell formatted as Text would
                        // store the formula as plain text and FormulaLocal would not give a
                        // translated function name.
                        cell.NumberFormat = "General";
                        cell.Formula = "=CHOOSE(1,1)";

                        // FormulaLocal gives the formula as the local language writes it;
                        // Substring(1, IndexOf('(') - 1) drops the leading '=' and everything from
                        // '(', so "=XYZ(1;1)" gives "XYZ".
                        var localFormulaChoose = cell.FormulaLocal.ToString();

                        //Clean everything up
                        cell.Formula = "";
                        cell.NumberFormat = cellNumberFormat;
                        cell.Value2 = cellValue;

                        //Extract CHOOSE from local formula
                        return localFormulaChoose.Substring(1, localFormulaChoose.IndexOf('(') - 1);
                    }
                    catch (Exception e)
                    {
                        // Any failure is logged and null is returned, so callers must allow a null
                        // spelling.
                        _log.Error($"ExcelConnection.ExcelVSTO. Failed to get Local formula spelling: {e.Message}");
                        return null;
                    }
                }
            }

            return ExecuteAsync(GetLocalFormulaChooseOnExcel).Unwrap();
        }

        public IDisposable WithoutInteraction()
        {
            // Interactive is turned off only after the gate is held and is turned back on before
            // the gate is released in the returned disposable, so scopes run one after another.
            _withoutInteractionLock.Wait();
            Application.Interactive = false;
            return Disposable.Create(() =>
            {
                Application.Interactive = true;
                _withoutInteractionLock.Release();
            });
        }

        public virtual bool IsApplicationScreenUpdatesEnabled
        {
            get
            {
                // With no Application, screen updates are reported as enabled.
                return Application?.ScreenUpdating ?? true;
            }
        }

        public virtual bool DoesWorksheetAlreadyHaveData()
        {
            // A sheet with nothing in it reports a one-cell UsedRange whose Value is null, which
            // counts as no data; any range of two or more cells, or one cell with a value, counts
            // as data.
            var usedRange = (Application.ActiveSheet as Microsoft.Office.Interop.Excel.Worksheet).UsedRange;
            if (usedRange == null)
            {
                return false;
            }
            else if (usedRange.Count == 1 && usedRange.Value == null)
            {
                return false;
            }
            else if (usedRange.Count > 1)
            {
                return true;
            }

            return true;
        }

        /// <summary>
        /// Setting Saved to false makes Excel treat the active workbook as changed, so closing it
        /// asks whether to save.
        /// </summary>
        public virtual void MarkWorkbookAsNeedingSave()
        {
            (Application.ActiveWorkbook as Microsoft.Office.Interop.Excel.Workbook).Saved = false;
        }

        /// <summary>
        /// Looks through Excel add-ins for a Name containing the product prefix and one of the
        /// three version tags, and returns the first such add-in's Title; reading any add-in that
        /// throws stops the search with addinName "error" and false.
        /// </summary>
        public virtual bool IsVersion_3_0_Installed(out string addinName)
        {
            addinName = String.Empty;
            foreach (Microsoft.Office.Interop.Excel.AddIn ai in Application.AddIns)
            {
                try
                {
                    string name = ai.Name;
                    if (name.Contains("Dorrilia"))
                    {
                        if (name.Contains("V2010") || name.Contains("V2013") || name.Contains("V2016"))
                        {
                            addinName = ai.Title;
                            return true;
                        }
                    }
                }
                catch
                {
                    _log.Error("ExcelConnection.VSTO IsVersion_3_0_Installed: failed to determine if 3.0 installed");
                    addinName = "error";
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the names of all open workbooks in the order Application.Workbooks enumerates
        /// them.
        /// </summary>
        public virtual List<string> GetWorkbooks()
        {
            var returnedWorkbooks = new List<string>();
            foreach (Microsoft.Office.Interop.Excel.Workbook workbook in Application.Workbooks)
            {
                returnedWorkbooks.Add(workbook.Name);
            }
            return returnedWorkbooks;
        }


        /// <summary>
        /// Validates the sheet name, reactivates the captured workbook, then reads the first custom
        /// property of that sheet whose Name matches; false when the sheet is not a Worksheet or no
        /// property matches.
        /// </summary>
        public virtual bool TryGetSheetProperty(string sheetName, string propertyName, out object propertyValue)
        {
            if (sheetName == null) { throw new ArgumentNullException(nameof(sheetName)); }
            if (propertyName == null) { throw new ArgumentNullException(nameof(propertyName)); }
            if (!IsValidSheetName(sheetName))
            {
                throw new ArgumentException($"{sheetName} is not a value sheet name");
            }

            // Sheets are looked up in ActiveWorkbook, so the captured workbook must be made active
            // first for the lookup to hit the intended workbook.
            SetActiveWorkbook();
            propertyValue = null;
            if (!(Application.ActiveWorkbook.Sheets[sheetName] is Microsoft.Office.Interop.Excel.Worksheet workSheet))
            {
                return false;
            }

            var customProperty = workSheet.CustomProperties.Cast<Microsoft.Office.Interop.Excel.CustomProperty>().FirstOrDefault(x => x.Name == propertyName);
            if (customProperty == null)
            {
                return false;
            }

            propertyValue = customProperty.Value;
            return true;
        }

        /// <summary>
        /// Updates the first custom property whose Name matches, or adds one when none does;
        /// returns false only when the named sheet is not a Worksheet.
        /// </summary>
        public virtual bool SetSheetProperty(string sheetName, string propertyName, object propertyValue)
        {
            if (sheetName == null) { throw new ArgumentNullException(nameof(sheetName)); }
            if (!IsValidSheetName(sheetName))
            {
                throw new ArgumentException($"{sheetName} is not a value sheet name");
            }

            if (propertyName == null) { throw new ArgumentNullException(nameof(propertyName)); }
            if (propertyValue == null) { throw new ArgumentNullException(nameof(propertyValue)); }
            if (string.IsNullOrEmpty(propertyName)) { throw new ArgumentException($"{nameof(propertyName)} cannot be an empty string"); }

            SetActiveWorkbook();
            if (!(Application.ActiveWorkbook.Sheets[sheetName] is Microsoft.Office.Interop.Excel.Worksheet workSheet))
            {
                return false;
            }

            // The lookup matches names with exact string equality, so "Key" and "key" are two
            // properties.
            var customProperty = workSheet.CustomProperties.Cast<Microsoft.Office.Interop.Excel.CustomProperty>().FirstOrDefault(prop => prop.Name == propertyName);
            if (customProperty == null)
            {
                // Property does not exist, create one
                workSheet.CustomProperties.Add(propertyName, propertyValue);
            }
            else
            {
                //property exists, alter it
                customProperty.Value = propertyValue;
            }

            return true;
        }

        /// <summary>
        /// Deletes the first custom property with the given name; false when none matches.
        /// </summary>
        public virtual bool TryDeleteSheetProperty(string sheetName, string propertyName)
        {
            if (sheetName == null) { throw new ArgumentNullException(nameof(sheetName)); }
            if (!IsValidSheetName(sheetName))
            {
                throw new ArgumentException($"{sheetName} is not a value sheet name");
            }

            if (propertyName == null) { throw new ArgumentNullException(nameof(propertyName)); }

            SetActiveWorkbook();
            // This is a direct cast rather than an is test, so a non-Worksheet sheet throws
            // InvalidCastException instead of returning false.
            var workSheet = (Microsoft.Office.Interop.Excel.Worksheet)Application.ActiveWorkbook.Sheets[sheetName];
            if (workSheet == null)
            {
                return false;
            }

            var customProperty = workSheet.CustomProperties.Cast<Microsoft.Office.Interop.Excel.CustomProperty>().FirstOrDefault(x => x.Name == propertyName);
            if (customProperty == null)
            {
                return false;
            }

            customProperty.Delete();
            return true;
        }

        // The property names Dorrilia.Integrations.Connection's ConnectedWorksheetSerializer_V1_0 stores a sheet's connections and last values under.
        public virtual void RemoveConnectionFromWorkBook(string sheetName)
        {
            // The two results are ignored, so a sheet with neither property is not an error.
            TryDeleteSheetProperty(sheetName, "Dorrilia");
            TryDeleteSheetProperty(sheetName, "LastRetrievedData");
        }

        /// <summary>
        /// Looks the workbook up by name among open workbooks and reads the first document property
        /// with the given name; an unknown workbook throws inside the try, is logged, and gives
        /// false.
        /// </summary>
        public virtual bool TryGetWorkbookProperty(string workbookName, string propertyName, out object propertyValue)
        {
            if (workbookName == null) { throw new ArgumentNullException(nameof(workbookName)); }
            if (propertyName == null) { throw new ArgumentNullException(nameof(propertyName)); }

            propertyValue = null;
            try
            {
                var workbook = Application.Workbooks[workbookName];
                if (workbookName == null)
                {
                    return false;
                }
                // CustomDocumentProperties is late-bound through dynamic so the loop can read Name
                // and Value on each item.
                dynamic props = workbook.CustomDocumentProperties;
                foreach (var prop in props)
                {
                    if (prop.Name == propertyName)
                    {
                        propertyValue = prop.Value;
                        return true;
                    }
                }
            }
            catch
            {
                _log.Error("ExcelConnection.VSTO TryGetWorkbookProperty: failed to get workbook property");
            }

            return false;
        }

        /// <summary>
        /// Overwrites the first document property with the given name, or adds a new one of string
        /// type not linked to content; any failure is logged and gives false.
        /// </summary>
        public virtual bool SetWorkbookProperty(string workbookName, string propertyName, object propertyValue)
        {
            if (workbookName == null) { throw new ArgumentNullException(nameof(workbookName)); }
            if (propertyName == null) { throw new ArgumentNullException(nameof(propertyName)); }
            if (propertyValue == null) { throw new ArgumentNullException(nameof(propertyValue)); }
            if (string.IsNullOrEmpty(propertyName)) { throw new ArgumentException($"{nameof(propertyName)} cannot be an empty string"); }
            try
            {
                var workbook = Application.Workbooks[workbookName];
                if (workbookName == null)
                {
                    return false;
                }
                dynamic props = workbook.CustomDocumentProperties;
                foreach (var prop in props)
                {
                    if (prop.Name == propertyName)
                    {
                        prop.Value = propertyValue;
                        return true;
                    }
                }
                props.Add(propertyName, false, Microsoft.Office.Core.MsoDocProperties.msoPropertyTypeString, propertyValue);
                return true;
            }
            catch
            {
                _log.Error("ExcelConnection.VSTO SetWorkbookProperty: failed to set workbook property");
            }

            return false;
        }

        /// <summary>
        /// Deletes the last document property matching the name, since the loop keeps overwriting
        /// propToDelete; returns true whether or not one was found, and false only when an
        /// exception is logged.
        /// </summary>
        public virtual bool TryDeleteWorkbookProperty(string workbookName, string propertyName)
        {
            if (workbookName == null) { throw new ArgumentNullException(nameof(workbookName)); }
            if (propertyName == null) { throw new ArgumentNullException(nameof(propertyName)); }

            try
            {
                var workbook = Application.Workbooks[workbookName];
                if (workbookName == null)
                {
                    return false;
                }
                dynamic props = workbook.CustomDocumentProperties;
                dynamic propToDelete = null;
                foreach (var prop in props)
                {
                    if (prop.Name == propertyName)
                    {
                        propToDelete = prop;
                    }
                }
                if (propToDelete != null)
                {
                    propToDelete.Delete();
                }
                return true;
            }
            catch
            {
                _log.Error("ExcelConnection.VSTO TryDeleteWorkbookProperty: failed to delete workbook property");
            }

            return false;
        }

        /// <summary>
        /// Reads a value stored by SetBatchWorkbookProperty: finds "name.Count", then joins the
        /// parts "name.0" up to "name.(Count-1)" in order; without a ".Count" property it returns
        /// false.
        /// </summary>
        public virtual bool TryGetBatchWorkbookProperty(string workbookName, string propertyName, out object propertyValue)
        {
            if (workbookName == null) { throw new ArgumentNullException(nameof(workbookName)); }
            if (propertyName == null) { throw new ArgumentNullException(nameof(propertyName)); }

            propertyValue = null;
            try
            {
                var workbook = Application.Workbooks[workbookName];
                if (workbookName == null)
                {
                    return false;
                }
                dynamic props = workbook.CustomDocumentProperties;
                foreach (var prop in props)
                {
                    if (prop.Name == propertyName + ".Count")
                    {
                        var count = Convert.ToInt32(prop.Value);
                        propertyValue = prop.Value;
                        var builder = new System.Text.StringBuilder();
                        for (var i = 0; i < count; i++)
                        {
                            // Parts are fetched by name through the collection indexer; a missing
                            // part throws and is logged, and the method returns false.
                            builder.Append(props[propertyName + "." + i].Value);
                        }

                        propertyValue = builder.ToString();
                        return true;
                    }
                }
            }
            catch
            {
                _log.Error("ExcelConnection.VSTO TryGetBatchWorkbookProperty: failed to get batched workbook property");
            }

            return false;
        }

        // This allows for the creation of a property greater than the 255 length string limit
        public virtual bool SetBatchWorkbookProperty(string workbookName, string propertyName, object propertyValue)
        {
            if (workbookName == null) { throw new ArgumentNullException(nameof(workbookName)); }
            if (propertyName == null) { throw new ArgumentNullException(nameof(propertyName)); }
            if (propertyValue == null) { throw new ArgumentNullException(nameof(propertyValue)); }
            if (string.IsNullOrEmpty(propertyName)) { throw new ArgumentException($"{nameof(propertyName)} cannot be an empty string"); }

            try
            {
                var workbook = Application.Workbooks[workbookName];
                if (workbookName == null)
                {
                    return false;
                }
                dynamic props = workbook.CustomDocumentProperties;
                // The value is split into 255-character parts: length 600 gives 600 / 255 = 2 plus
                // 1 for the remainder of 90, so count 3; length 510 gives count 2, and an empty
                // value gives count 0.
                var value = propertyValue.ToString();
                var quotientLength = value.Length / 255;
                var remainder = (value.Length % 255 == 0) ? 0 : 1;
                var count = quotientLength + remainder;

                // Every existing part (propertyName + "." + number) and the ".Count" property are
                // collected first and then deleted before writing.
                var propsToDelete = new List<dynamic>();
                foreach (var prop in props)
                {
                    string existingName = prop.Name;
                    // A name counts as an old part only when it is "name.Count" or "name."
                    // followed by one or more digits, so "name.x" and "name." are left alone.
                    if (existingName == propertyName + ".Count" ||
                        (existingName.StartsWith(propertyName + ".", StringComparison.Ordinal) &&
                         existingName.Length > propertyName.Length + 1 &&
                         existingName.Substring(propertyName.Length + 1).All(char.IsDigit)))
                    {
                        propsToDelete.Add(prop);
                    }
                }
                // Old parts are removed because a shorter new value writes fewer parts; without
                // this, parts from a longer earlier value would stay in the workbook.
                foreach (var prop in propsToDelete)
                {
                    prop.Delete();
                }

                // Part i holds characters from i * 255 for Math.Min(255, remaining): for length
                // 600 the parts start at 0, 255 and 510, the last being 90 characters long.
                for (var i = 0; i < count; i++)
                {
                    object valueSubstring = value.Substring(i * 255, Math.Min(255, value.Length - (i * 255)));
                    props.Add(propertyName + "." + i, false, Microsoft.Office.Core.MsoDocProperties.msoPropertyTypeString, valueSubstring);
                }

                // The part count is written last, as a number property, and is what
                // TryGetBatchWorkbookProperty reads to know how many parts to join.
                props.Add(propertyName + ".Count", false, Microsoft.Office.Core.MsoDocProperties.msoPropertyTypeNumber, count);
                return true;
            }
            catch
            {
                _log.Error("ExcelConnection.VSTO SetBatchWorkbookProperty: failed to set batched workbook property");
            }

            return false;
        }

        /// <summary>
        /// Copies the named sheet of the active workbook and places the copy after the original;
        /// false when there is no active workbook, the sheet is not a Worksheet, or Excel throws.
        /// </summary>
        public virtual bool TryCopySheet(string sheetName)
        {
            try
            {
                var activeWorkbook = Application.ActiveWorkbook;
                if (activeWorkbook == null)
                {
                    return false;
                }

                var workSheetToCopy = activeWorkbook.Sheets[sheetName] as Microsoft.Office.Interop.Excel.Worksheet;
                if (workSheetToCopy == null)
                {
                    return false;
                }

                // Type.Missing for Before with the sheet itself as After puts the copy straight
                // after it; the code then expects the copy to be the active sheet.
                workSheetToCopy.Copy(Type.Missing, workSheetToCopy);
                var workSheet = Application.ActiveSheet as Microsoft.Office.Interop.Excel.Worksheet;
                // A closing parenthesis is appended to the copy's name when it does not already
                // end in one and the longer name still fits ExcelHelper.MaxSheetNameLength.
                if (workSheet.Name.Last() != ')' && (workSheet.Name + ")").Length <= ExcelHelper.MaxSheetNameLength)
                {
                    workSheet.Name += ")";
                }
                return true;
            }
            catch (Exception)
            {
                _log.Error("ExcelConnection.VSTO TryCopySheet: failed to copy worksheet");
            }
            return false;
        }

        /// <summary>
        /// Throws when there is no active workbook, since the as cast yields null before Name is
        /// read.
        /// </summary>
        public virtual string GetNameOfActiveWorkbook()
        {
            return (Application.ActiveWorkbook as Microsoft.Office.Interop.Excel.Workbook).Name;
        }

        /// <summary>
        /// With promptSave and an unsaved active workbook, Excel's Save As dialog is shown first;
        /// Excel then quits whether or not the user saved.
        /// </summary>
        public virtual void CloseExcel(bool promptSave = true)
        {
            if (promptSave && Application.ActiveWorkbook != null)
            {
                var filter = "Excel Workbook (*.xlsx),*.xlsx";

                if (!(Application.ActiveWorkbook as Microsoft.Office.Interop.Excel.Workbook).Saved)
                {
                    // GetSaveAsFilename returns the boolean False when the dialog is cancelled,
                    // which ToString turns into "False"; the lower-cased comparison below skips
                    // the save in that case.
                    var filename = (Application.GetSaveAsFilename((Application.ActiveWorkbook as Microsoft.Office.Interop.Excel.Workbook)?.Name, filter)).ToString();
                    try
                    {
                        if (!string.IsNullOrEmpty(filename) && filename.ToLower() != "false")
                        {
                            (Application.ActiveWorkbook as Microsoft.Office.Interop.Excel.Workbook).SaveAs(filename);
                        }
                    }
                    catch (Exception)
                    {
                        _log.Error("ExcelConnection.VSTO CloseExcel: failed to close excel properly");
                    }
                }
            }
            Application.Quit();
        }

        /// <summary>
        /// Closes the active workbook without saving its changes, since SaveChanges is false.
        /// </summary>
        public void CloseActiveWorkbook()
        {
            (Application.ActiveWorkbook as Microsoft.Office.Interop.Excel.Workbook).Close(false, null, null);
        }

        /// <summary>
        /// An empty or null path, or an Open call returning null, is logged as a failure and gives
        /// false; an exception from Open is not caught here.
        /// </summary>
        public bool OpenExistingWorkbook(string filePath)
        {
            if (!string.IsNullOrEmpty(filePath))
            {
                if (Application.Workbooks.Open(filePath) != null)
                {
                    _log.Info("ExcelConnection.VSTO OpenExistingWorkbook: Successfully opened existing workbook - " + filePath, false);
                    return true;
                }
            }
            _log.Error("ExcelConnection.VSTO OpenExistingWorkbook: FAILED open existing workbook - " + filePath);
            return false;
        }

        /// <summary>
        /// Shows the Office Save As file dialog starting at filePath; Show returns -1 when the user
        /// confirms, and the first selected item becomes fileBackupPath.
        /// </summary>
        public bool TryShowBackUpSaveAsFileDialog(string filePath, out string fileBackupPath)
        {
            var fileDialog = Application.get_FileDialog(Microsoft.Office.Core.MsoFileDialogType.msoFileDialogSaveAs);
            fileDialog.InitialFileName = filePath;
            var choseFilePath = fileDialog.Show();
            if (choseFilePath == -1)
            {
                var backupFilePath = fileDialog.SelectedItems.Item(1);
                fileBackupPath = backupFilePath;
                return true;
            }

            fileBackupPath = null;
            return false;
        }

        /// <summary>
        /// Quits Excel, releases the shared COM reference, and kills the Excel process if the
        /// release or the quit did not end it; Application is static, so this affects every user of
        /// the connection.
        /// </summary>
        public void Dispose()
        {
            var processId = 0;
            try
            {
                Application.Quit();

                processId = GetProcessID(Application);
                Console.WriteLine($"Closing Excel Process {processId}");

                // Ensure all references are released
                int references = 30;
                Int32 retVal = Int32.MaxValue;
                // ReleaseComObject returns the remaining reference count, so the loop repeats
                // until it reaches 0 or 30 attempts are used up.
                while (retVal > 0 && references-- > 0)
                {
                    retVal = Marshal.ReleaseComObject(Application);
                }
                // A count above 0 after the loop means references remain, so the process found
                // earlier is killed through its id.
                if (retVal != 0)
                {
                    // If we can't release com, we should force process to be killed to prevent zombie processes in TaskManager
                    Console.WriteLine("Failed To release com");
                    KillApplicationProcess(Application);
                }

                // Clearing the static reference and then collecting twice, with finalizers run in
                // between, lets runtime wrappers still pointing at Excel objects be released.
                Application = null;

                GC.Collect();
                // Clean up everything we can
                GC.WaitForPendingFinalizers();
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }

            // Kills the EXCEL process this connection used, if it is still running with no main
            // window title.
            var procsAfter = Process.GetProcessesByName("EXCEL").Where(process => process.Id == processId && process.MainWindowTitle.Length == 0);
            // If the try block failed before processId was read it stays 0 and no EXCEL process is
            // matched; a window title present means the process is left running.
            foreach (var xlProc in procsAfter)
            {
                xlProc.Kill();
            }
        }

        /// <summary>
        /// Looks the sheet up by workbook and sheet name and reports whether its contents are
        /// protected; the explicit cast throws for a non-Worksheet sheet.
        /// </summary>
        public virtual bool IsSheetLocked(ISheet sheet)
        {
            if (sheet == null)
            {
                throw new ArgumentNullException(nameof(sheet));
            }

            return ((Microsoft.Office.Interop.Excel.Worksheet)Application.Workbooks[sheet.WorkbookName].Sheets[sheet.Name])?.ProtectContents == true;
        }

        /// <summary>
        /// Excel's main window handle from ExcelDna, widened to long.
        /// </summary>
        public virtual long WindowsHandle => ((IntPtr)ExcelDnaUtil.WindowHandle).ToInt64();

        /// <summary>
        /// Static, overwritten on each outermost WithoutCalculations entry and written back to
        /// Excel on its last dispose.
        /// </summary>
        private static int _calculationOption = 1; // Default value (xlCalculateAutomatic)
        public virtual double ExcelVersion => ExcelDnaUtil.ExcelVersion;
        /// <summary>
        /// Runs func on Excel's macro thread and returns its result; when isSetActiveWorkbook is
        /// true and WithActiveWorkbook captured a name, that workbook is activated first.
        /// </summary>
        internal async Task<T> ExecuteAsync<T>(Func<T> func, bool isSetActiveWorkbook = true)
        {
            if (func == null) { throw new ArgumentNullException(nameof(func)); }
            // When already on the macro thread, func runs inline; queueing it instead would wait
            // for the macro thread to become free, which the current call is still occupying.
            if (IsInExcelThread())
            {
                if (isSetActiveWorkbook)
                {
                    // SetActiveWorkbookAsync calls ExecuteAsync with isSetActiveWorkbook false,
                    // which keeps this step from calling itself again.
                    await SetActiveWorkbookExcelDNA();
                }

                return func();
            }

            var task = new TaskCompletionSource<T>();
            if (isSetActiveWorkbook)
            {
                await SetActiveWorkbookExcelDNA();
            }
            // QueueAsMacro runs the callback later on Excel's main thread in a macro context; its
            // result or exception is handed to the TaskCompletionSource, which the caller awaits.
            ExcelAsyncUtil.QueueAsMacro(x =>
            {
                var z = (object[])x;
                var t = (TaskCompletionSource<T>)z[0];
                var funcToRun = (Func<T>)z[1];
                try
                {
                    task.SetResult(funcToRun());
                }
                catch (Exception e)
                {
                    task.SetException(e);
                }
            }, new object[] { task, func });

            // An exception thrown by func on the macro thread is rethrown here by await.
            return await task.Task;
        }

        /// <summary>
        /// Walks the current stack and takes the first frame whose declaring type's namespace
        /// starts with "ExcelDna"; the call counts as on Excel's thread when that method is
        /// SyncMacro. A fresh StackTrace is built on every call.
        /// </summary>
        static bool IsInExcelThread()
        {
            return (from frame in new StackTrace().GetFrames()
                    select frame.GetMethod()).FirstOrDefault(method => method.DeclaringType.Namespace.StartsWith("ExcelDna"))?.Name == "SyncMacro";
        }

        /// <summary>
        /// The first nested entry turns screen updating off with ECHO(false) and the dispose that
        /// brings the count to 0 turns it back on.
        /// </summary>
        public virtual async Task<IDisposable> WithoutScreenUpdates()
        {
            if (Interlocked.Increment(ref _disableScreenUpdateCount) == 1)
            {
                await ExecuteAsync(() => XlCall.Excel(XlCall.xlcEcho, false));
            }

            return Disposable.Create(() =>
            {
                if (Interlocked.Decrement(ref _disableScreenUpdateCount) == 0)
                {
                    // The ECHO(true) task is not awaited, so Dispose returns before Excel runs it,
                    // and any failure in that call is not seen by the caller.
                    ExecuteAsync(() => XlCall.Excel(XlCall.xlcEcho, true));
                }
            });
        }

        private static int _disableCalculationsCount = 0;
        /// <summary>
        /// The outermost entry stores the current setting read with GET.DOCUMENT and then applies a
        /// new calculation option; the last dispose writes the stored value back, so nested scopes
        /// leave it alone.
        /// </summary>
        public virtual async Task<IDisposable> WithoutCalculations()
        {
            if (Interlocked.Increment(ref _disableCalculationsCount) == 1)
            {
                // The saved setting must be read before the option is changed, or the restore
                // would write back the changed value.
                _calculationOption = await ExecuteAsync(() => Convert.ToInt32(XlCall.Excel(XlCall.xlfGetDocument, 14)));
                await ExecuteAsync(() => XlCall.Excel(XlCall.xlcOptionsCalculation, 3));
            }

            return Disposable.Create(() =>
            {
                if (Interlocked.Decrement(ref _disableCalculationsCount) == 0)
                {
                    ExecuteAsync(() => XlCall.Excel(XlCall.xlcOptionsCalculation, _calculationOption));
                }
            });
        }

        /// <summary>
        /// The selection captured by the outermost CaptureSelection is kept in a static field and
        /// reselected on the last dispose, so operations that select cells can leave the user's
        /// selection as it was.
        /// </summary>
        private static int _captureSelectionCount = 0;
        private static ExcelReference currentSelection;

        public virtual async Task<IDisposable> CaptureSelection()
        {
            if (Interlocked.Increment(ref _captureSelectionCount) == 1)
            {
                currentSelection = await ExecuteAsync(() => (ExcelReference)XlCall.Excel(XlCall.xlfSelection));
            }

            return Disposable.Create(() =>
            {
                if (Interlocked.Decrement(ref _captureSelectionCount) == 0)
                {
                    ExecuteAsync(() => XlCall.Excel(XlCall.xlcSelect, currentSelection));
                }
            });
        }

        /// <summary>
        /// Runs with isSetActiveWorkbook false, so it reports whichever workbook Excel has active
        /// without first switching to the captured one.
        /// </summary>
        public virtual async Task<string> GetNameOfActiveWorkbookAsync()
        {
            return await ExecuteAsync(() => XlCall.Excel(XlCall.xlfGetDocument, 88).ToString(), false);
        }

        /// <summary>
        /// Activates the workbook by name through the C API ACTIVATE command; it passes false to
        /// ExecuteAsync, so calling it from ExecuteAsync does not recurse.
        /// </summary>
        [ExcelFunction(IsMacroType = true)]
        public virtual async Task<bool> SetActiveWorkbookAsync(string workbookName)
        {
            await ExecuteAsync(() => XlCall.Excel(XlCall.xlcActivate, workbookName).ToString(), false);
            return true;
        }

        public virtual async Task<(bool added, long SheetID)> TryAddSheet(string sheetName)
        {
            return await TryAddSheet(sheetName, null);
        }

        /// <summary>
        /// Adds a worksheet after an existing one and names it; the added flag is true whenever the
        /// method returns, since failures surface as exceptions.
        /// </summary>
        public virtual async Task<(bool added, long SheetID)> TryAddSheet(string sheetName, int? givenIndex)
        {
            var wb = Application.ActiveWorkbook;
            var sheets = wb.Worksheets.Cast<Microsoft.Office.Interop.Excel.Worksheet>().ToArray();
            // With no index, the new sheet goes after the last worksheet.
            var index = givenIndex ?? sheets.Length - 1;
            // index is zero-based into the worksheet array: with three worksheets and no index it
            // is 2, so the new sheet goes after the third; givenIndex 0 puts it after the first.
            var currentlyActiveSheet = sheets[index];
            ((Microsoft.Office.Interop.Excel.Worksheet)wb.Sheets.Add(Type.Missing, currentlyActiveSheet, Type.Missing, Type.Missing)).Name = sheetName;

            // The new sheet's C API id is read by name afterwards so callers can address it with
            // the id-based methods.
            var id = await GetSheetID(sheetName);
            return (true, id);
        }

        /// <summary>
        /// A null name deletes the active sheet, since the C API command is then called without a
        /// sheet argument; a non-null invalid name throws before Excel is called.
        /// </summary>
        public virtual Task<bool> TryDeleteSheet(string sheetName)
        {
            if (sheetName != null && !IsValidSheetName(sheetName))
            {
                throw new ArgumentException($"{sheetName} is not a value sheet name");
            }

            return ExecuteAsync(() => sheetName == null ?
                    (bool)XlCall.Excel(XlCall.xlcWorkbookDelete) :
                    (bool)XlCall.Excel(XlCall.xlcWorkbookDelete, sheetName));
        }

        public virtual Task<bool> TryDeleteActiveSheet() => TryDeleteSheet(null);

        /// <summary>
        /// Finds the sheet in the active workbook's sheet list and moves it to a zero-based
        /// position, which the C API receives as one-based givenIndex + 1.
        /// </summary>
        public virtual async Task<bool> TryMoveSheet(string sheetName, int givenIndex)
        {
            if (sheetName == null) { throw new ArgumentNullException(nameof(sheetName)); }
            if (!IsValidSheetName(sheetName))
            {
                throw new ArgumentException($"{sheetName} is not a value sheet name");
            }

            return await ExecuteAsync(() =>
            {
                // The list holds names in the form "[workbook]sheet"; First throws
                // InvalidOperationException when no short name matches.
                var workBookInformation = ((object[,])XlCall.Excel(XlCall.xlfGetWorkbook, 1)).Cast<string>()
                                           .Select((arg, index) => (SheetName: arg, Index: index))
                                           .First(x => GetShortWorksheetName(x.SheetName) == sheetName);

                // Takes the text between the leading '[' and the first ']': "[Book1.xlsx]Data"
                // gives "Book1.xlsx".
                var fullName = workBookInformation.SheetName.Substring(1, workBookInformation.SheetName.IndexOf("]") - 1);

                return (bool)XlCall.Excel(XlCall.xlcWorkbookMove, workBookInformation.SheetName, fullName, givenIndex + 1);
            });
        }

        /// <summary>
        /// Each GetSheets overload forwards to ExcelDnaGetSheets; without a workbook name the
        /// active workbook is read and very-hidden sheets are kept unless filterVeryHiddenSheets is
        /// true.
        /// </summary>
        public virtual async Task<IEnumerable<(long sheetId, string sheetName)>> GetSheets()
        {
            return await ExcelDnaGetSheets(false);
        }

        public virtual async Task<IEnumerable<(long sheetId, string sheetName)>> GetSheets(bool filterVeryHiddenSheets)
        {
            return await ExcelDnaGetSheets(filterVeryHiddenSheets);
        }

        public virtual async Task<IEnumerable<(long sheetId, string sheetName)>> GetSheets(string workbookName)
        {
            return await ExcelDnaGetSheets(false, workbookName);
        }

        public virtual async Task<IEnumerable<(long sheetId, string sheetName)>> GetSheets(string workbookName, bool filterVeryHiddenSheets)
        {
            return await ExcelDnaGetSheets(filterVeryHiddenSheets, workbookName);
        }

        /// <summary>
        /// Returns (id, short name) pairs for the worksheets of the active or named workbook in the
        /// order Excel lists them, skipping other sheet types and, on request, very-hidden sheets.
        /// </summary>
        private async Task<IEnumerable<(long, string)>> ExcelDnaGetSheets(bool filterVeryHiddenSheets, string workbookName = null)
        {
            // The async delegate makes ExecuteAsync return Task<Task<...>>, which Unwrap flattens;
            // the delegate's first part runs on Excel's macro thread.
            return await ExecuteAsync(async () =>
            {
                var result = new List<(long, string)>();
                // if the parameter workbookName is null we want to get the active workbook or else we want to get the workbook
                // of the workbookName
                object workBookInformation = null;
                if (workbookName == null)
                {
                    workBookInformation = XlCall.Excel(XlCall.xlfGetWorkbook, 1);
                }
                else
                {
                    workBookInformation = XlCall.Excel(XlCall.xlfGetWorkbook, 1, workbookName);
                }

                // if we cannot find a workbook return back the empty list
                if (workBookInformation == null || workBookInformation.GetType() == typeof(ExcelError))
                {
                    return result.AsEnumerable();
                }

                // get the list of sheets that are currently in the active workbook
                System.Collections.Generic.IEnumerable<string> sheetNames = ((object[,])workBookInformation).Cast<string>();
                foreach (var sheetName in sheetNames)
                {
                    // The document type read for each name is compared with
                    // DocumentType.Worksheet, so other sheet types are left out of the result.
                    var docInfo = XlCall.Excel(XlCall.xlfGetDocument, 3, sheetName);
                    if (Convert.ToInt32(docInfo) == Convert.ToInt32(DocumentType.Worksheet))
                    {
                        var shortName = GetShortWorksheetName(sheetName);

                        // get the Excel IDs from the sheet name
                        // the C API allows us to get the Excel IDs if we are given a name String
                        var excelRef = (ExcelReference)XlCall.Excel(XlCall.xlSheetId, sheetName);
                        var sheetPtr = excelRef.SheetId;
                        var sheetID = sheetPtr.ToInt64();

                        // The active workbook checks visibility through GetVisibility, while a
                        // named workbook reads Interop Visible directly, because GetVisibility
                        // only looks in the active workbook.
                        var filter = filterVeryHiddenSheets &&
                            (workbookName == null
                                ? await GetVisibility(shortName) == ExcelVisibility.VeryHidden
                                : ConvertVisibility(((Microsoft.Office.Interop.Excel.Worksheet)Application.Workbooks[workbookName].Worksheets[shortName]).Visible) == ExcelVisibility.VeryHidden);
                        if (!filter)
                        {
                            result.Add((sheetID, shortName));
                        }
                    }
                }
                return result.AsEnumerable();
            }).Unwrap();
        }

        [ExcelFunction(IsMacroType = true)]
        public virtual async Task<string> GetNameOfActiveSheet()
        {
            // The sheet name read through GET.DOCUMENT carries a "[workbook]" prefix, which
            // GetShortWorksheetName strips.
            var worksheetName = await ExecuteAsync(() => XlCall.Excel(XlCall.xlfGetDocument, 76).ToString());
            return GetShortWorksheetName(worksheetName);
        }

        /// <summary>
        /// Validates the name, then asks the C API for a reference to the sheet and returns its
        /// SheetId pointer as a long, the form the id-based methods take.
        /// </summary>
        private Task<long> GetSheetID(string sheetName)
        {
            if (sheetName == null) { throw new ArgumentNullException(nameof(sheetName)); }
            if (!IsValidSheetName(sheetName))
            {
                throw new ArgumentException($"{sheetName} is not a value sheet name");
            }

            return ExecuteAsync(() =>
            {
                var excelRef = (ExcelReference)XlCall.Excel(XlCall.xlSheetId, sheetName);
                var sheetPtr = excelRef.SheetId;
                return sheetPtr.ToInt64();
            });
        }

        /// <summary>
        /// Returns the text after the first ']': "[Book1.xlsx]Data" gives "Data"; with no ']'
        /// IndexOf is -1, so Substring(0) returns the name unchanged.
        /// </summary>
        internal string GetShortWorksheetName(string fullName)
        {
            var index = fullName.IndexOf("]");
            var shortName = fullName.Substring(index + 1);

            return shortName;
        }

        public virtual async Task<bool> SetActiveSheet(string fullName)
        {
            return await ExecuteAsync(() =>
            {
                try
                {
                    // The name is passed as a one-by-one array to the C API command; a failure is
                    // logged and gives false.
                    return (bool)XlCall.Excel(XlCall.xlcWorkbookSelect, new object[,] { { fullName } }, Type.Missing, Type.Missing);
                }
                catch
                {
                    _log.Error("ExcelConnection.ExcelDna SetActiveSheet: failed to set active sheet");
                    return false;
                }
            });
        }

        /// <summary>
        /// The reference covers columns startIndex to startIndex + width - 1 on row 0 of the sheet;
        /// the column-width command then applies to those whole columns.
        /// </summary>
        public virtual Task<bool> AutoCellWidth(long sheetID, int startIndex, int width)
        {
            if (sheetID < 0) { throw new ArgumentException($"{nameof(sheetID)} cannot be < 0"); }
            if (startIndex < 0) { throw new ArgumentException($"{nameof(startIndex)} cannot be less than 0"); }
            if (width < 1) { throw new ArgumentException($"{nameof(width)} cannot be less than 1"); }

            return ExecuteAsync(() =>
            {
                var excelReference = GetReference(sheetID, new ImmutableRectangle(startIndex, 0, width, 1));
                XlCall.Excel(XlCall.xlcColumnWidth, 100, excelReference, false, 3);
                return true;
            });
        }

        /// <summary>
        /// Without a sheet name, the name is evaluated with a bare "!" prefix rather than within a
        /// named sheet.
        /// </summary>
        [Obsolete("Use overloaded method and specify full worksheet name")]
        public virtual async Task<(bool found, ImmutableRectangle rectangle)> TryGetRangeByName(string name)
        {
            return await TryGetRangeByName(name, null);
        }

        /// <summary>
        /// Evaluates the name as a reference and converts the result to a zero-based rectangle; a
        /// name that does not evaluate to a reference gives false with
        /// ImmutableRectangle.OriginDot.
        /// </summary>
        public virtual async Task<(bool found, ImmutableRectangle rectangle)> TryGetRangeByName(string name, string fullWorksheetName)
        {
            if (name == null) { throw new ArgumentNullException(nameof(name)); }
            if (!IsValidNamedRangeName(name))
            {
                throw new ArgumentException($"{name} is not a value named-range name");
            }

            ExcelReference excelRef;
            if (string.IsNullOrEmpty(fullWorksheetName))
            {
                excelRef = await ExecuteAsync(() => XlCall.Excel(XlCall.xlfEvaluate, "!" + name)) as ExcelReference;
            }
            else
            {
                // Single quotes in the sheet name are doubled inside the quoted sheet part:
                // "Bob's" becomes "='Bob''s'!Total".
                excelRef = await ExecuteAsync(() => XlCall.Excel(XlCall.xlfEvaluate, "='" + fullWorksheetName.Replace("'", "''") + "'!" + name)) as ExcelReference;
            }

            if (excelRef == null)
            {
                return (false, ImmutableRectangle.OriginDot);
            }
            // Width and height are inclusive spans: columns 2 to 4 give width 4 - 2 + 1 = 3.
            return (true, new ImmutableRectangle(
                excelRef.ColumnFirst,
                excelRef.RowFirst,
                excelRef.ColumnLast - excelRef.ColumnFirst + 1,
                excelRef.RowLast - excelRef.RowFirst + 1));
        }

        /// <summary>
        /// Defines a name pointing at the rectangle on the given sheet; the name, id and rectangle
        /// are validated before Excel is called.
        /// </summary>
        public virtual Task<bool> CreateNamedRange(string name, long sheetID, ImmutableRectangle rectangle)
        {
            if (name == null) { throw new ArgumentNullException(nameof(name)); }
            if (!IsValidNamedRangeName(name))
            {
                throw new ArgumentException($"{name} is not a value named-range name");
            }

            if (sheetID < 0) { throw new ArgumentException($"{nameof(sheetID)} cannot be < 0"); }
            if (!IsRectangleOk(rectangle)) { throw new ArgumentException($"{nameof(rectangle)} was not properly formed"); }

            return ExecuteAsync(() =>
            {
                var excelRef = GetReference(sheetID, rectangle);
                return (bool)XlCall.Excel(XlCall.xlcDefineName, name, excelRef, 3, null, false, null, true);
            });
        }

        public virtual Task<bool> DeleteNamedRange(string name)
        {
            return DeleteNamedRange(name, null);
        }

        /// <summary>
        /// Without a worksheet the bare name is deleted; with one, a "[workbook]" prefix is dropped
        /// and the sheet is quoted, so "[Book1.xlsx]My Sheet" deletes "'My Sheet'!name".
        /// </summary>
        public virtual Task<bool> DeleteNamedRange(string name, string worksheetName)
        {
            if (name == null) { throw new ArgumentNullException(nameof(name)); }
            if (!IsValidNamedRangeName(name))
            {
                throw new ArgumentException($"{name} is not a value named-range name");
            }

            return ExecuteAsync(() =>
            {
                if (string.IsNullOrEmpty(worksheetName))
                {
                    return (bool)XlCall.Excel(XlCall.xlcDeleteName, name);
                }

                if (worksheetName.Contains("[") && worksheetName.Contains("]"))
                {
                    worksheetName = worksheetName.Substring(worksheetName.IndexOf("]") + 1);
                }

                // Single quotes in the sheet name are doubled so the quoted sheet part stays
                // valid.
                worksheetName = worksheetName.Replace("'", "''");
                return (bool)XlCall.Excel(XlCall.xlcDeleteName, "'" + worksheetName + "'!" + name);
            });
        }

        /// <summary>
        /// The active cell comes back as an ExcelReference with zero-based row and column; a
        /// non-reference result gives ImmutableVector.Zero.
        /// </summary>
        [ExcelFunction(IsMacroType = true)]
        public virtual Task<ImmutableVector> GetActiveCellPosition()
        {
            return ExecuteAsync(() =>
            {
                var excelRef = XlCall.Excel(XlCall.xlfActiveCell) as ExcelReference;
                if (excelRef == null)
                {
                    return ImmutableVector.Zero;
                }
                return new ImmutableVector(excelRef.ColumnFirst, excelRef.RowFirst);
            });
        }

        /// <summary>
        /// Reads the block's values; a one-cell block yields a single object from GetValue, which
        /// is wrapped in a 1x1 array so callers always get a two-dimensional array.
        /// </summary>
        public virtual Task<object[,]> GetCellValues(long sheetID, ImmutableRectangle rectangle)
        {
            if (sheetID < 0) { throw new ArgumentException($"{nameof(sheetID)} cannot be < 0"); }
            if (!IsRectangleOk(rectangle)) { throw new ArgumentException($"{nameof(rectangle)} was not properly formed"); }

            return ExecuteAsync(() =>
            {
                var excelRef = GetReference(sheetID, rectangle);
                var value = excelRef.GetValue();
                if (!(value is object[,]))
                {
                    value = new[,] { { value } };
                }

                return (object[,])value;
            });
        }

        /// <summary>
        /// Same as the ImmutableRectangle overload, taking X, Y, Width and Height from an
        /// Int32Rect.
        /// </summary>
        public Task<object[,]> GetCellValues(long sheetID, Int32Rect rectangle)
        {
            if (sheetID < 0) { throw new ArgumentException($"{nameof(sheetID)} cannot be < 0"); }
            if (!IsRectangleOk(rectangle)) { throw new ArgumentException($"{nameof(rectangle)} was not properly formed"); }

            return ExecuteAsync(() =>
            {
                var excelRef = GetReference(sheetID, rectangle);
                var value = excelRef.GetValue();
                if (!(value is object[,]))
                {
                    value = new[,] { { value } };
                }

                return (object[,])value;
            });
        }

        /// <summary>
        /// Writes the array into a block that starts at position and takes the array's column and
        /// row counts as its width and height, with screen updates off while it is written.
        /// </summary>
        public virtual Task<bool> SetCellValues(long sheetID, ImmutableVector position, object[,] values)
        {
            if (sheetID < 0) { throw new ArgumentException($"{nameof(sheetID)} cannot be < 0"); }
            if (position.X < 0) { throw new ArgumentException($"{nameof(position.X)} cannot be less than 0"); }
            if (position.Y < 0) { throw new ArgumentException($"{nameof(position.Y)} cannot be less than 0"); }
            if (values == null) { throw new ArgumentNullException(nameof(values)); }

            return ExecuteAsync(async () =>
            {
                var excelRef = GetReference(sheetID, position, new ImmutableVector(values.GetColumnCount(), values.GetRowCount()));

                using (await WithoutScreenUpdates())
                {
                    excelRef.SetValue(values);
                }

                return true;
            }).Unwrap();
        }

        /// <summary>
        /// Writes one value into the single cell at position, with screen updates off while it is
        /// written; a null value throws before Excel is called.
        /// </summary>
        public virtual Task<bool> SetCellValue(long sheetID, ImmutableVector position, object value)
        {
            if (sheetID < 0) { throw new ArgumentException($"{nameof(sheetID)} cannot be < 0"); }
            if (position.X < 0) { throw new ArgumentException($"{nameof(position.X)} cannot be less than 0"); }
            if (position.Y < 0) { throw new ArgumentException($"{nameof(position.Y)} cannot be less than 0"); }
            if (value == null) { throw new ArgumentNullException(nameof(value)); }

            return ExecuteAsync(async () =>
            {
                var excelRef = GetReference(sheetID, position, new ImmutableVector(1, 1));

                using (await WithoutScreenUpdates())
                {
                    excelRef.SetValue(value);
                }

                return true;
            }).Unwrap();
        }

        /// <summary>
        /// Reads the format of each cell in turn: every cell is a separate awaited GetCellFormat
        /// call, so large blocks cost one C API call per cell.
        /// </summary>
        public virtual async Task<string[,]> GetCellFormats(long sheetID, ImmutableRectangle rectangle)
        {
            if (sheetID < 0) { throw new ArgumentException($"{nameof(sheetID)} cannot be < 0"); }
            if (!IsRectangleOk(rectangle)) { throw new ArgumentException($"{nameof(rectangle)} was not properly formed"); }

            return await ExecuteAsync(async () =>
            {
                var sheetPtr = new IntPtr(sheetID);
                var formats = new string[rectangle.Height, rectangle.Width];
                for (var row = 0; row < rectangle.Height; row++)
                {
                    for (var col = 0; col < rectangle.Width; col++)
                    {
                        var excelRef = new ExcelReference(
                           row + rectangle.Offset.Y, row + rectangle.Offset.Y,
                           col + rectangle.Offset.X, col + rectangle.Offset.X, sheetPtr);
                        // The nested GetCellFormat call goes back through ExecuteAsync; on the
                        // macro thread IsInExcelThread makes it run inline.
                        formats[row, col] = await GetCellFormat(excelRef);
                    }
                }
                return formats;
            }).Unwrap();
        }

        /// <summary>
        /// Reads one cell's format through GET.CELL with the international flag and returns it as a
        /// string.
        /// </summary>
        [ExcelFunction(IsMacroType = true)]
        public virtual Task<string> GetCellFormat(long sheetID, ImmutableVector position)
        {
            if (sheetID < 0) { throw new ArgumentException($"{nameof(sheetID)} cannot be < 0"); }
            if (position.X < 0) { throw new ArgumentException($"{nameof(position.X)} cannot be less than 0"); }
            if (position.Y < 0) { throw new ArgumentException($"{nameof(position.Y)} cannot be less than 0"); }

            return ExecuteAsync(() =>
            {
                var excelReference = GetReference(sheetID, position, new ImmutableVector(1, 1));
                return XlCall.Excel(XlCall.xlfGetCell + XlCall.xlIntl, 7, excelReference).ToString();
            });
        }

        /// <summary>
        /// Same GET.CELL request as the public overload but for a ready-made one-cell reference,
        /// used by GetCellFormats.
        /// </summary>
        [ExcelFunction(IsMacroType = true)]
        private Task<string> GetCellFormat([ExcelArgument(AllowReference=true)] ExcelReference reference)
        {
            return ExecuteAsync(() =>
            {
                return XlCall.Excel(XlCall.xlfGetCell + XlCall.xlIntl, 7, reference).ToString();
            });
        }

        /// <summary>
        /// Applies a number format to the rectangle by selecting it and then formatting the
        /// selection; CaptureSelection puts the user's selection back afterwards.
        /// </summary>
        public virtual Task<bool> SetCellFormats(long sheetID, ImmutableRectangle rectangle, string format)
        {
            if (sheetID < 0) { throw new ArgumentException($"{nameof(sheetID)} cannot be < 0"); }
            if (format == null) { throw new ArgumentNullException(nameof(format)); }
            if (!IsRectangleOk(rectangle)) { throw new ArgumentException($"{nameof(rectangle)} was not properly formed"); }

            return ExecuteAsync(async () =>
            {
                using (await WithoutScreenUpdates())
                using (await CaptureSelection())
                {
                    var excelRef = GetReference(sheetID, rectangle);
                    // FORMULA.GOTO selects the reference, which is needed because FORMAT.NUMBER
                    // acts on the current selection.
                    XlCall.Excel(XlCall.xlcFormulaGoto, excelRef);
                    XlCall.Excel(XlCall.xlcFormatNumber + XlCall.xlIntl, format);
                }
                return true;
            }).Unwrap();
        }

        /// <summary>
        /// Builds one reference for the rectangle and applies the style through the private
        /// SetCellStyles overload.
        /// </summary>
        public virtual Task<bool> SetCellStyles(long sheetID, ImmutableRectangle rectangle, CellStyle style)
        {
            if (sheetID < 0) { throw new ArgumentException($"{nameof(sheetID)} cannot be < 0"); }
            if (!IsRectangleOk(rectangle)) { throw new ArgumentException($"{nameof(rectangle)} was not properly formed"); }

            ExcelReference reference = GetReference(sheetID, rectangle);

            return SetCellStyles(reference, style);
        }

        /// <summary>
        /// Groups rectangles into multi-area references and applies the style once per group, each
        /// step running only after the previous one returned true.
        /// </summary>
        public virtual Task<bool> SetCellStyles(long sheetID, IEnumerable<ImmutableRectangle> rectangles, CellStyle style)
        {
            if (sheetID < 0) { throw new ArgumentException($"{nameof(sheetID)} cannot be < 0"); }
            if (rectangles == null) { throw new ArgumentNullException(nameof(rectangles)); }
            if (!rectangles.Any()) { throw new ArgumentException($"{nameof(rectangles)} must contain at least 1 element"); }

            // The group being built; the aggregate starts a new one when TryAddReference refuses a
            // rectangle, so one group holds at most MaxReferences + 1 areas, that is 32767.
            NonContiguousRefernce reference = null;

            // Aggregate runs all at once during this call, chaining continuations onto a task that
            // starts as true; a false result skips every later group.
            return rectangles.Aggregate<ImmutableRectangle, Task<bool>>(
                Task.FromResult(true),
                (task, rectangle) =>
                {
                    if (reference == null)
                    {
                        reference = new NonContiguousRefernce(sheetID, rectangle);
                    }
                    else if (!reference.TryAddReference(rectangle))
                    {
                        // must apply to the reference many times, this is inefficient but necessary due to non-contigous 
                        // range
                        NonContiguousRefernce unenclosedRef = reference;
                        // unenclosedRef holds the full group because reference is reassigned on
                        // the next line; a lambda capturing reference itself would see the new
                        // group when it ran.
                        task = task.ContinueWith(async (antecedant) => antecedant.Result ? await SetCellStyles(unenclosedRef, style) : false).Unwrap();

                        // The refused rectangle becomes the first area of the next group.
                        reference = new NonContiguousRefernce(sheetID, rectangle);
                    }

                    return task;
                }).ContinueWith(async (antecedant) => antecedant.Result ? await SetCellStyles(reference, style) : false).Unwrap();
        }

        /// <summary>
        /// Selects the reference through the C API and returns true only when Excel hands back
        /// XlReturnSuccess.
        /// </summary>
        private Task<bool> SelectRef(ExcelReference reference)
        {
            if (reference == null)
            {
                throw new ArgumentNullException("reference cannot be null");
            }

            return ExecuteAsync(() =>
            {
                var result = XlCall.Excel(XlCall.xlcSelect, reference);
                if (result is XlCall.XlReturn returnValue)
                {
                    return returnValue == XlCall.XlReturn.XlReturnSuccess;
                }

                return false;
            });
        }

        /// <summary>
        /// Selects the reference and applies alignment, font and border settings from StylingHelper
        /// to the selection, then row height and column width when the style sets them.
        /// </summary>
        private Task<bool> SetCellStyles(ExcelReference reference, CellStyle style)
        {
            return ExecuteAsync(async () =>
            {
                using (await WithoutScreenUpdates())
                using (await CaptureSelection())
                {
                    // The alignment, font and border commands act on the current selection, so the
                    // reference must be selected first.
                    await SelectRef(reference);

                    XlCall.Excel(XlCall.xlcAlignment, StylingHelper.GetAlignmentArguments(style));
                    XlCall.Excel(XlCall.xlcFontProperties, StylingHelper.GetFontPropertiesArguments(style));
                    XlCall.Excel(XlCall.xlcBorder, StylingHelper.GetBorderArguments(style));

                    if (style.Height.HasValue)
                    {
                        // A height of -1 calls the row-height command with 0 and a trailing
                        // argument of 3 instead of setting a height; the width branch below treats
                        // -1 the same way.
                        if (style.Height.Value == -1)
                        {
                            XlCall.Excel(XlCall.xlcRowHeight, 0, reference, false, 3);
                        }
                        else
                        {
                            XlCall.Excel(XlCall.xlcRowHeight, style.Height.Value, reference, false);
                        }
                    }

                    if (style.Width.HasValue)
                    {
                        if (style.Width.Value == -1)
                        {
                            XlCall.Excel(XlCall.xlcColumnWidth, 0, reference, false, 3);
                        }
                        else
                        {
                            XlCall.Excel(XlCall.xlcColumnWidth, style.Width.Value, reference, false);
                        }
                    }
                }
                return true;
            }).Unwrap();
        }

        /// <summary>
        /// Reads the formula text of each cell with one C API call per cell; the result array is
        /// allocated before the calls are queued and filled on Excel's thread.
        /// </summary>
        public virtual Task<string[,]> GetCellFormulas(long sheetID, ImmutableRectangle rectangle)
        {
            if (sheetID < 0) { throw new ArgumentException($"{nameof(sheetID)} cannot be < 0"); }
            if (!IsRectangleOk(rectangle)) { throw new ArgumentException($"{nameof(rectangle)} was not properly formed"); }

            var sheetPtr = new IntPtr(sheetID);
            var formulas = new string[rectangle.Height, rectangle.Width];

            return ExecuteAsync(() =>
            {
                for (var row = 0; row < rectangle.Height; row++)
                {
                    for (var col = 0; col < rectangle.Width; col++)
                    {
                        var excelRef = new ExcelReference(
                            row + rectangle.Offset.Y, row + rectangle.Offset.Y,
                            col + rectangle.Offset.X, col + rectangle.Offset.X,
                            sheetPtr);

                        formulas[row, col] = GetCellFormula(excelRef);
                    }
                }
                return formulas;
            });
        }

        /// <summary>
        /// Same as the ImmutableRectangle overload, taking X, Y, Width and Height from an
        /// Int32Rect.
        /// </summary>
        public virtual Task<string[,]> GetCellFormulas(long sheetID, Int32Rect rectangle)
        {
            if (sheetID < 0) { throw new ArgumentException($"{nameof(sheetID)} cannot be < 0"); }
            if (!IsRectangleOk(rectangle)) { throw new ArgumentException($"{nameof(rectangle)} was not properly formed"); }

            var sheetPtr = new IntPtr(sheetID);
            var formulas = new string[rectangle.Height, rectangle.Width];

            return ExecuteAsync(() =>
            {
                for (var row = 0; row < rectangle.Height; row++)
                {
                    for (var col = 0; col < rectangle.Width; col++)
                    {
                        var excelRef = new ExcelReference(
                            row + rectangle.Y, row + rectangle.Y,
                            col + rectangle.X, col + rectangle.X,
                            sheetPtr);

                        formulas[row, col] = GetCellFormula(excelRef);
                    }
                }
                return formulas;
            });
        }

        /// <summary>
        /// Fills a bool array with one GET.CELL call per cell, reporting for each whether it holds
        /// a formula.
        /// </summary>
        public virtual Task<bool[,]> GetCellHasFormulas(long sheetID, ImmutableRectangle rectangle)
        {
            if (sheetID < 0) { throw new ArgumentException($"{nameof(sheetID)} cannot be < 0"); }
            if (!IsRectangleOk(rectangle)) { throw new ArgumentException($"{nameof(rectangle)} was not properly formed"); }

            var sheetPtr = new IntPtr(sheetID);
            var formulas = new bool[rectangle.Height, rectangle.Width];

            return ExecuteAsync(() =>
            {
                for (var row = 0; row < rectangle.Height; row++)
                {
                    for (var col = 0; col < rectangle.Width; col++)
                    {
                        var excelRef = new ExcelReference(
                            row + rectangle.Offset.Y, row + rectangle.Offset.Y,
                            col + rectangle.Offset.X, col + rectangle.Offset.X,
                            sheetPtr);

                        formulas[row, col] = GetCellHasFormula(excelRef);
                    }
                }
                return formulas;
            });
        }
        /// <summary>
        /// Same as the ImmutableRectangle overload, taking X, Y, Width and Height from an
        /// Int32Rect.
        /// </summary>
        public virtual Task<bool[,]> GetCellHasFormulas(long sheetID, Int32Rect rectangle)
        {
            if (sheetID < 0) { throw new ArgumentException($"{nameof(sheetID)} cannot be < 0"); }
            if (!IsRectangleOk(rectangle)) { throw new ArgumentException($"{nameof(rectangle)} was not properly formed"); }

            var sheetPtr = new IntPtr(sheetID);
            var formulas = new bool[rectangle.Height, rectangle.Width];

            return ExecuteAsync(() =>
            {
                for (var row = 0; row < rectangle.Height; row++)
                {
                    for (var col = 0; col < rectangle.Width; col++)
                    {
                        var excelRef = new ExcelReference(
                            row + rectangle.Y, row + rectangle.Y,
                            col + rectangle.X, col + rectangle.X,
                            sheetPtr);

                        formulas[row, col] = GetCellHasFormula(excelRef);
                    }
                }
                return formulas;
            });
        }

        /// <summary>
        /// Checks the single cell at position through the private GetCellHasFormula overload.
        /// </summary>
        public virtual Task<bool> GetCellHasFormula(long sheetID, ImmutableVector position)
        {
            if (sheetID < 0) { throw new ArgumentException($"{nameof(sheetID)} cannot be < 0"); }
            if (position.X < 0) { throw new ArgumentException($"{nameof(position.X)} cannot be less than 0"); }
            if (position.Y < 0) { throw new ArgumentException($"{nameof(position.Y)} cannot be less than 0"); }

            return ExecuteAsync(() =>
            {
                var excelReference = GetReference(sheetID, position, new ImmutableVector(1, 1));
                return GetCellHasFormula(excelReference);
            });
        }

        /// <summary>
        /// Reads one cell's formula through GET.FORMULA with the international flag, unlike the
        /// block readers, which use GET.CELL.
        /// </summary>
        [ExcelFunction(IsMacroType = true)]
        public virtual Task<string> GetCellFormula(long sheetID, ImmutableVector position)
        {
            if (sheetID < 0) { throw new ArgumentException($"{nameof(sheetID)} cannot be < 0"); }
            if (position.X < 0) { throw new ArgumentException($"{nameof(position.X)} cannot be less than 0"); }
            if (position.Y < 0) { throw new ArgumentException($"{nameof(position.Y)} cannot be less than 0"); }

            return ExecuteAsync(() =>
            {
                var excelReference = GetReference(sheetID, position, new ImmutableVector(1, 1));
                return XlCall.Excel(XlCall.xlfGetFormula + XlCall.xlIntl, excelReference).ToString();
            });
        }

        /// <summary>
        /// Returns GET.CELL output for the one-cell reference as a string; it calls XlCall.Excel
        /// directly, so it must run on Excel's macro thread.
        /// </summary>
        [ExcelFunction(IsMacroType = true)]
        private string GetCellFormula([ExcelArgument(AllowReference = true)] ExcelReference reference)
        {
            return XlCall.Excel(XlCall.xlfGetCell + XlCall.xlIntl, 6, reference).ToString();
        }

        /// <summary>
        /// Casts the GET.CELL result straight to bool, so a non-boolean result throws
        /// InvalidCastException.
        /// </summary>
        [ExcelFunction(IsMacroType = true)]
        private bool GetCellHasFormula([ExcelArgument(AllowReference = true)] ExcelReference reference)
        {
            return (bool)XlCall.Excel(XlCall.xlfGetCell + XlCall.xlIntl, 48, reference);
        }

        /// <summary>
        /// Writes each positioned cell's value as a formula with one C API call per cell, inside
        /// calculation-off and screen-updates-off scopes.
        /// </summary>
        [Obsolete("Not great performance, do not use it")]
        public virtual Task<bool> SetCellFormulas(long sheetID, PositionedCell[] cells)
        {
            if (sheetID < 0) { throw new ArgumentException($"{nameof(sheetID)} cannot be < 0"); }
            if (cells == null) { throw new ArgumentNullException(nameof(cells)); }

            var cellSize = new ImmutableVector(1, 1);

            return ExecuteAsync(async () =>
            {
                using (await WithoutCalculations())
                using (await WithoutScreenUpdates())
                {
                    foreach (var cell in cells)
                    {
                        var excelRef = GetReference(sheetID, cell.Position, cellSize);
                        XlCall.Excel(XlCall.xlcFormula + XlCall.xlIntl, cell.Value, excelRef);
                    }
                }
                return true;
            }).Unwrap();
        }

        /// <summary>
        /// Fills the same formula into every cell of the shape in one FORMULA.FILL call; the
        /// reference is built before the call is queued.
        /// </summary>
        public virtual Task<bool> SetCellFormulas(long sheetID, ImmutableRectangle shape, string formula)
        {
            if (sheetID < 0) { throw new ArgumentException($"{nameof(sheetID)} cannot be < 0"); }
            if (formula == null) { throw new ArgumentNullException(nameof(formula)); }

            var excelRef = GetReference(sheetID, shape);

            return ExecuteAsync(async () =>
            {
                using (await WithoutCalculations())
                using (await WithoutScreenUpdates())
                {
                    XlCall.Excel(XlCall.xlcFormulaFill + XlCall.xlIntl, formula, excelRef);
                }
                return true;
            }).Unwrap();
        }

        /// <summary>
        /// Fills each rectangle with its own formula through one FORMULA.FILL call per pair, all
        /// under one calculation-off and screen-updates-off scope.
        /// </summary>
        public virtual Task<bool> SetCellFormulas(long sheetID, (ImmutableRectangle rectangle, string Formula)[] formulas)
        {
            if (sheetID < 0) { throw new ArgumentException($"{nameof(sheetID)} cannot be < 0"); }
            if (formulas == null) { throw new ArgumentNullException(nameof(formulas)); }

            return ExecuteAsync(async () =>
            {
                using (await WithoutCalculations())
                using (await WithoutScreenUpdates())
                {
                    foreach (var (rectangle, Formula) in formulas)
                    {
                        var excelRef = GetReference(sheetID, rectangle);
                        XlCall.Excel(XlCall.xlcFormulaFill + XlCall.xlIntl, Formula, excelRef);
                    }
                }
                return true;
            }).Unwrap();
        }

        /// <summary>
        /// Selects the rectangle and clears it with the CLEAR command's argument 1, then
        /// CaptureSelection puts back the selection the user had.
        /// </summary>
        public virtual Task<bool> ClearCells(long sheetID, ImmutableRectangle rectangle)
        {
            if (sheetID < 0) { throw new ArgumentException($"{nameof(sheetID)} cannot be < 0"); }
            if (!IsRectangleOk(rectangle)) { throw new ArgumentException($"{nameof(rectangle)} was not properly formed"); }

            return ExecuteAsync(async () =>
            {
                using (await CaptureSelection())
                {
                    var excelRef = GetReference(sheetID, rectangle);
                    XlCall.Excel(XlCall.xlcSelect, excelRef);
                    XlCall.Excel(XlCall.xlcClear, 1);
                }
                return true;
            }).Unwrap();
        }

        /// <summary>
        /// Turns ExcelDna's ExcelEmpty marker into null and passes every other value through
        /// unchanged.
        /// </summary>
        public object TryNulify(object cellValue)
        {
            if (cellValue is ExcelEmpty)
            {
                return null;
            }
            return cellValue;
        }

        /// <summary>
        /// Selects the rectangle and inserts cells with the direction's integer value; no arguments
        /// are checked, and the method returns true once the queued work completes.
        /// </summary>
        public virtual async Task<bool> Insert(long sheetID, ImmutableRectangle rectangle, ModificationDirection direction)
        {
            await ExecuteAsync(async () =>
            {
                using (await CaptureSelection())
                {
                    var excelRef = GetReference(sheetID, rectangle);
                    XlCall.Excel(XlCall.xlcSelect, excelRef);
                    XlCall.Excel(XlCall.xlcInsert, (int)direction);
                }
            }).Unwrap();
            return true;
        }

        /// <summary>
        /// Selects the rectangle and deletes cells with the direction's integer value, returning
        /// true once the queued work completes.
        /// </summary>
        public virtual async Task<bool> Delete(long sheetID, ImmutableRectangle rectangle, ModificationDirection direction)
        {
            await ExecuteAsync(async () =>
            {
                using (await CaptureSelection())
                {
                    var excelRef = GetReference(sheetID, rectangle);
                    XlCall.Excel(XlCall.xlcSelect, excelRef);
                    XlCall.Excel(XlCall.xlcEditDelete, (int)direction);
                }
            }).Unwrap();
            return true;
        }

        #region Sheet visibility
        /// <summary>
        /// Looks the sheet up in the active workbook; a sheet that is not a Worksheet gives null,
        /// while an unknown name is left to whatever the Interop lookup does.
        /// </summary>
        public Task<ExcelVisibility?> GetVisibility(string sheetName)
        {
            return ExecuteAsync(() =>
            {
                if (((Microsoft.Office.Interop.Excel.Application)ExcelDnaUtil.Application).ActiveWorkbook.Worksheets[sheetName]
                    is Microsoft.Office.Interop.Excel.Worksheet workSheet)
                {
                    return ConvertVisibility(workSheet.Visible);
                }
                return default(ExcelVisibility?);
            });
        }

        /// <summary>
        /// Sets the Worksheet's Visible property in the active workbook; false when the sheet is
        /// not a Worksheet or the call throws, which is logged.
        /// </summary>
        public Task<bool> SetVisibility(string sheetName, ExcelVisibility visibility)
        {
            return ExecuteAsync(() =>
            {
                try
                {
                    if (((Microsoft.Office.Interop.Excel.Application)ExcelDnaUtil.Application).ActiveWorkbook.Worksheets[sheetName] is
                        Microsoft.Office.Interop.Excel.Worksheet workSheet)
                    {
                        workSheet.Visible = ConvertVisibility(visibility);
                        return true;
                    }
                    return false;
                }
                catch
                {
                    _log.Error("ExcelConnection.ExcelDna SetVisibility: failed to set the visibility of sheet");
                    return false;
                }
            });
        }

        /// <summary>
        /// Maps each Interop visibility value to the matching ExcelVisibility; any other value
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        public static ExcelVisibility ConvertVisibility(Microsoft.Office.Interop.Excel.XlSheetVisibility visibility)
        {
            switch (visibility)
            {
                case Microsoft.Office.Interop.Excel.XlSheetVisibility.xlSheetHidden:
                    return ExcelVisibility.Hidden;
                case Microsoft.Office.Interop.Excel.XlSheetVisibility.xlSheetVisible:
                    return ExcelVisibility.Visible;
                case Microsoft.Office.Interop.Excel.XlSheetVisibility.xlSheetVeryHidden:
                    return ExcelVisibility.VeryHidden;
                default:
                    throw new ArgumentOutOfRangeException(nameof(visibility), visibility, null);
            }
        }

        /// <summary>
        /// Maps each ExcelVisibility back to the Interop value; any other value throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static Microsoft.Office.Interop.Excel.XlSheetVisibility ConvertVisibility(ExcelVisibility visibility)
        {
            switch (visibility)
            {
                case ExcelVisibility.Hidden:
                    return Microsoft.Office.Interop.Excel.XlSheetVisibility.xlSheetHidden;
                case ExcelVisibility.Visible:
                    return Microsoft.Office.Interop.Excel.XlSheetVisibility.xlSheetVisible;
                case ExcelVisibility.VeryHidden:
                    return Microsoft.Office.Interop.Excel.XlSheetVisibility.xlSheetVeryHidden;
                default:
                    throw new ArgumentOutOfRangeException(nameof(visibility), visibility, null);
            }
        }
        #endregion

        #region Sheet tab color
        /// <summary>
        /// Tab.Color is the boolean false when the tab has no colour, which maps to
        /// Color.Transparent; otherwise it is an OLE colour integer converted with
        /// ColorTranslator.FromOle.
        /// </summary>
        public Task<System.Drawing.Color> GetSheetTabColor(string sheetName)
        {
            return ExecuteAsync(() =>
            {
                var defaultColor = System.Drawing.Color.Transparent;
                try
                {
                    if (((Microsoft.Office.Interop.Excel.Application)ExcelDnaUtil.Application).ActiveWorkbook.Worksheets[sheetName]
                        is Microsoft.Office.Interop.Excel.Worksheet workSheet)
                    {
                        var returnValue = defaultColor;
                        if (workSheet.Tab.Color.GetType() == typeof(System.Boolean))
                        {
                            returnValue = defaultColor;
                        }
                        else
                        {
                            returnValue = System.Drawing.ColorTranslator.FromOle((int)workSheet.Tab.Color);
                        }

                        return returnValue;
                    }
                    return defaultColor;
                }
                catch
                {
                    _log.Error("ExcelConnection.ExcelDna GetSheetTabColor: failed to get the sheet tab colour");
                    return defaultColor;
                }
            });
        }

        /// <summary>
        /// Color.Transparent clears the tab colour by writing false; only that named colour
        /// matches, because Color equality also compares known-colour state, so FromArgb(0, 255,
        /// 255, 255) is converted as an OLE colour instead.
        /// </summary>
        public Task<bool> SetSheetTabColor(string sheetName, System.Drawing.Color color)
        {
            return ExecuteAsync(() =>
            {
                try
                {
                    if (((Microsoft.Office.Interop.Excel.Application)ExcelDnaUtil.Application).ActiveWorkbook.Worksheets[sheetName]
                        is Microsoft.Office.Interop.Excel.Worksheet workSheet)
                    {
                        if (color == System.Drawing.Color.Transparent)
                        {
                            workSheet.Tab.Color = false;
                        }
                        else
                        {
                            workSheet.Tab.Color = System.Drawing.ColorTranslator.ToOle(color);
                        }
                        return true;
                    }
                    return false;
                }
                catch
                {
                    _log.Error("ExcelConnection.ExcelDna SetSheetTabColor: failed to set the sheet tab colour");
                    return false;
                }
            });
        }
        #endregion

        /// <summary>
        /// Returns the zero-based position of the sheet in the active workbook's full sheet list,
        /// counting names that ExcelDnaGetSheets would skip as non-worksheets; no match throws from
        /// First.
        /// </summary>
        public virtual async Task<int> GetSheetIndex(string sheetName)
        {
            if (sheetName == null) { throw new ArgumentNullException(nameof(sheetName)); }
            if (!IsValidSheetName(sheetName))
            {
                throw new ArgumentException($"{sheetName} is not a value sheet name");
            }

            return await ExecuteAsync(() =>
            {
                var workBookInformation = ((object[,])XlCall.Excel(XlCall.xlfGetWorkbook, 1)).Cast<string>()
                                           .Select((arg, index) => (SheetName: arg, Index: index))
                                           .First(x => GetShortWorksheetName(x.SheetName) == sheetName);

                return workBookInformation.Index;
            });
        }

        /// <summary>
        /// Writes one value at a zero-based position on the active sheet; it calls the C API
        /// directly, so the caller must already be on Excel's macro thread.
        /// </summary>
        internal bool SetActiveSheetCellValue(ImmutableVector position, object value)
        {
            var worksheetName = XlCall.Excel(XlCall.xlfGetDocument, 76);
            var shortName = GetShortWorksheetName(worksheetName.ToString());
            var excelRef = (ExcelReference)XlCall.Excel(XlCall.xlSheetId, shortName);
            var sheetPtr = excelRef.SheetId;
            var sheetRef = new ExcelReference(position.Y, position.Y, position.X, position.X, sheetPtr);

            return sheetRef.SetValue(value);
        }

        /// <summary>
        /// Converts an offset and size to a rectangle and then to a reference through the overload
        /// below.
        /// </summary>
        internal ExcelReference GetReference(long sheetID, ImmutableVector offset, ImmutableVector size)
        {
            return GetReference(sheetID, new ImmutableRectangle(offset, size));
        }

        /// <summary>
        /// Converts a zero-based rectangle to inclusive ExcelReference bounds: X=2, Y=5, Width=3,
        /// Height=4 covers rows 5 to 8 and columns 2 to 4; the long id becomes the sheet pointer.
        /// </summary>
        internal ExcelReference GetReference(long sheetID, ImmutableRectangle rectangle)
        {
            var sheetPtr = new IntPtr(sheetID);
            var excelRef = new ExcelReference(rectangle.Y, rectangle.Y + rectangle.Height - 1, rectangle.X, rectangle.X + rectangle.Width - 1, sheetPtr);
            return excelRef;
        }

        /// <summary>
        /// Same inclusive conversion for an Int32Rect.
        /// </summary>
        internal ExcelReference GetReference(long sheetID, Int32Rect rectangle)
        {
            var sheetPtr = new IntPtr(sheetID);
            var excelRef = new ExcelReference(rectangle.Y, rectangle.Y + rectangle.Height - 1, rectangle.X, rectangle.X + rectangle.Width - 1, sheetPtr);
            return excelRef;
        }

        /// <summary>
        /// A rectangle is accepted when its origin is non-negative and both sides are at least 1,
        /// so a zero-width or zero-height rectangle is refused.
        /// </summary>
        private bool IsRectangleOk(ImmutableRectangle rectangle)
        {
            return rectangle.X >= 0 && rectangle.Y >= 0 && rectangle.Width > 0 && rectangle.Height > 0;
        }

        private bool IsRectangleOk(Int32Rect rectangle)
        {
            return rectangle.X >= 0 && rectangle.Y >= 0 && rectangle.Width > 0 && rectangle.Height > 0;
        }

        /// <summary>
        /// Replaces text in formulas on every worksheet of the active workbook by activating each
        /// one in turn, then reactivates the sheet that was active before; true only when every
        /// sheet's replace returned true.
        /// </summary>
        public Task<bool> FindAndReplaceInFormulas(string find, string replace)
        {
            return ExecuteAsync(async () =>
            {
                using (await WithoutCalculations())
                using (await WithoutScreenUpdates())
                {
                    try
                    {
                        // Alerts are turned off so that the replace does not prompt once per
                        // sheet. They are turned back on afterwards, even when an exception
                        // occurs.
                        Application.DisplayAlerts = false;
                        var replaceAll = true;

                        var originalActiveSheet = (Application.ActiveWorkbook as Microsoft.Office.Interop.Excel.Workbook)
                            .ActiveSheet as Microsoft.Office.Interop.Excel.Worksheet;

                        foreach (Microsoft.Office.Interop.Excel.Worksheet sheet in (Application.ActiveWorkbook as Microsoft.Office.Interop.Excel.Workbook).Worksheets)
                        {
                            (sheet as Microsoft.Office.Interop.Excel.Worksheet).Activate();

                            // A non-boolean result becomes null under as bool? and counts as
                            // false; with results true, false, true the total is false, though
                            // every sheet is still processed.
                            var replaced = XlCall.Excel(XlCall.xlcFormulaReplace, find, replace) as bool?;
                            replaceAll = replaceAll && replaced.GetValueOrDefault();
                        }

                        // The original sheet is reactivated so the user ends on the sheet they
                        // started from.
                        if (originalActiveSheet != null)
                        {
                            originalActiveSheet.Activate();
                        }

                        return replaceAll;
                    }
                    catch
                    {
                        _log.Error("ExcelConnection.ExcelDna SetSheetTabColor: failed to set the sheet tab colour");
                        return false;
                    }
                    finally
                    {
                        Application.DisplayAlerts = true;
                    }
                }
            }).Unwrap();
        }

        /// <summary>
        /// Activates the given sheet by full name and replaces in its formulas only when that
        /// succeeded; a failed activation gives false without replacing anything.
        /// </summary>
        public Task<bool> FindAndReplaceInFormulas(ISheet sheet, string find, string replace)
        {
            return ExecuteAsync(async () =>
            {
                using (await WithoutCalculations())
                using (await WithoutScreenUpdates())
                {
                    Application.DisplayAlerts = false;
                    try
                    {
                        var replaceAll = await SetActiveSheet(sheet.FullName);

                        if (replaceAll)
                        {
                            replaceAll = (XlCall.Excel(XlCall.xlcFormulaReplace, find, replace) as bool?).GetValueOrDefault();
                        }

                        return replaceAll;
                    }
                    finally
                    {
                        Application.DisplayAlerts = true;
                    }
                }
            }).Unwrap();
        }

        #region Nested types
        /// <summary>
        /// ExcelReference that grows by extra areas so one C API call can act on many separate
        /// rectangles of one sheet.
        /// </summary>
        class NonContiguousRefernce : ExcelReference
        {
            /// <summary>
            /// Upper bound on areas added after the first one; TryAddReference refuses more beyond
            /// it.
            /// </summary>
            public const int MaxReferences = 32766;

            /// <summary>
            /// Counts areas added through TryAddReference; the area from the constructor is not
            /// included.
            /// </summary>
            public int ReferenceCount { get; private set; }

            public NonContiguousRefernce(long sheetID, ImmutableRectangle rectangle)
                : base(rectangle.Y, rectangle.Y + rectangle.Height - 1, rectangle.X, rectangle.X + rectangle.Width - 1, new IntPtr(sheetID))
            {
            }

            /// <summary>
            /// Returns false without changing the reference once MaxReferences areas have been
            /// added; otherwise adds the rectangle with the same inclusive-bound conversion as
            /// GetReference.
            /// </summary>
            public bool TryAddReference(ImmutableRectangle rectangle)
            {
                if (ReferenceCount >= MaxReferences)
                {
                    return false;
                }

                ++ReferenceCount;
                AddReference(rectangle.Y, rectangle.Y + rectangle.Height - 1, rectangle.X, rectangle.X + rectangle.Width - 1);
                return true;
            }
        }
        #endregion

    }
}
