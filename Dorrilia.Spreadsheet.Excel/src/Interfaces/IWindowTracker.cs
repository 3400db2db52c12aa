using System;

namespace Dorrilia.Spreadsheet.Excel.Interfaces
{
    /// <summary>
    /// Gets details of an Excel window from events.
    /// </summary>
    public interface IWindowTracker
    {
        /// <summary>
        /// Gets an observable sequence event emissions related to changes to the active window.
        /// The integral value of the id represents the key of the entry in the tracking dictionary.
        /// </summary>
        IObservable<Guid?> ActiveWindowStream { get; }

        /// <summary>
        /// Gets the unique identity of the currently active window added to this <see cref="IWindowTracker" />.
        /// </summary>
        Guid? ActiveWindow { get; }

        /// <summary>
        /// Verifies that an window handle is associated with a given unique window identifier.
        /// </summary>
        /// <param name="windowId">
        /// The unique window identity with which to handle the window handle.
        /// </param>
        /// <param name="windowHandle">
        /// The window handle associated with the specified <paramref name="windowId"/>, if one exists.
        /// </param>
        /// <returns>
        /// <c>True</c> if the window identity is associated with a stored window handle, otherwise <c>false</c>.
        /// </returns>
        bool TryGetWindowHandle(Guid windowId, out long windowHandle);

        /// <summary>
        /// Verifies that an window identifier is associated with a given window handle.
        /// </summary>
        /// <param name="windowsHandle">
        /// The window handle with which to handle the unique window identifier.
        /// </param>
        /// <param name="windowId">
        /// The unique alphanumeric window identifier by the specified <paramref name="windowsHandle"/>,
        /// if one exists.
        /// </param>
        /// <returns>
        /// <c>True</c> if the window identity is associated with a stored window identity, otherwise <c>false</c>.
        /// </returns>
        bool TryGetWindowId(long windowsHandle, out Guid windowId);
    }
}
