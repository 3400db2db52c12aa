using System;
using Dorrilia.Spreadsheet.Interfaces;
using DynamicData;
using Microsoft.Office.Interop.Excel;

namespace Dorrilia.Spreadsheet.Excel.Interfaces
{
    /// <summary>
    /// Interacts with an Excel application.
    /// </summary>
    internal interface IExcelApplicationProxy : IWorksheetProvider, IWorkbookProvider, IDisposable
    {
        /// <summary>
        /// Gets the cache for worksheet proxies.
        /// </summary>
        SourceCache<IWorksheetProxy, long> WorksheetProxiesCache { get; }
        
        /// <summary>
        /// Gets the cache for workbook proxies.
        /// </summary>
        SourceCache<IWorkbookProxy, string> WorkbookProxiesCache { get; }

        /// <summary>
        /// Gets an observable stream of active workbooks as they are opened.
        /// </summary>
        IObservable<IWorkbookProxy> OpenedWorkbookProxyStream { get; }

        /// <summary>
        /// Gets an observable stream of workbook proxies as they are opened/closed.
        /// </summary>
        IObservable<IWorkbookProxy> ActiveWorkbookProxyStream { get; }

        /// <summary>
        /// Gets an observable stream of window proxies as they are activated/deactivated.
        /// </summary>
        IObservable<IExcelWindowProxy> ActiveWindowProxyStream { get; }
        
        /// <summary>
        /// Gets an observable stream of worksheet proxies as they are opened/closed.
        /// </summary>
        IObservable<IWorksheetProxy> ActiveWorksheetProxyStream { get; }
        
        /// <summary>
        /// Tries to rename the active worksheet
        /// </summary>
        /// <param name="sheetId">The unique key that indentifies a sheet in a workbook.</param>
        /// <param name="newSheetName">The new name for the active worksheet.</param>
        /// <returns><c>True</c> if successfull, otherwise <c>false</c>.</returns>
        bool TryRenameWorksheet(long sheetId, string newSheetName);
        
        /// <summary>
        /// Tries to copy the active worksheet
        /// </summary>
        /// <param name="sheetId">The unique key defines a sheet in a workbook.</param>
        /// <returns><c>True</c> if successfull, otherwise <c>false</c>.</returns>
        bool TryCopyWorksheet(long sheetId);
        
        /// <summary>
        /// Gets the file path of the current workbook.
        /// </summary>
        /// <returns>The file path.</returns>
        string GetPath();
    }
}
