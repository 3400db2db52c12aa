using System;

namespace Dorrilia.Spreadsheet.Interfaces
{
    /// <summary>
    /// Defines the active worksheet tracker.
    /// </summary>
    public interface IWorksheetTracker
    {
        /// <summary>
        /// Stream for when the active worksheet proxy changes.
        /// </summary>
        IObservable<IWorksheetProxy> ActiveWorksheetProxyStream { get; }
    }
}
