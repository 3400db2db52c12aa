using System;

namespace Dorrilia.Spreadsheet.Interfaces
{
    /// <summary>
    /// This interface defines access to the tracker implementation of workbooks.
    /// </summary>
    public interface IWorkbookTracker
    {
        /// <summary>
        /// Stream for when the active workbook proxy changes.
        /// </summary>
        IObservable<IWorkbookProxy> ActiveWorkbookProxyStream { get; }

        /// <summary>
        /// A stream reporting when the Excel workbook is available or not for interaction
        /// </summary>
        IObservable<bool> IsWorkbookAvailableStream { get; }

        /// <param name="workBookName"></param>
        /// <param name="windowId">A new guid each time a new user starts using Excel.</param>
        /// <returns>If windowId is found</returns>
        bool TryGetWindowId(string workBookName, out Guid windowId);

        /// <summary>
        /// Returns the proxy for the workbook the tracker currently considers active; the same kind
        /// of proxy that ActiveWorkbookProxyStream pushes when the active workbook changes.
        /// </summary>
        IWorkbookProxy GetCurrentWorkbookProxy();
    }
}
