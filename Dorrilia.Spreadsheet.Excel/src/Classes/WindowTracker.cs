/*
 * Gives each Excel window handle a stable Guid and publishes the active window's Guid. The
 * constructor subscribes to the proxy's active-window stream, and each change looks up or creates
 * the handle's Guid and pushes it, or null when no window is active, into a behavior subject.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Dorrilia.Spreadsheet.Excel.Interfaces;
using Dorrilia.Spreadsheet.Interfaces;

namespace Dorrilia.Spreadsheet.Excel.Classes
{
    internal class WindowTracker : IWindowTracker
    {
        /// <summary>
        /// Starts at null, so ActiveWindow is null and new subscribers receive null until the first
        /// window change is pushed.
        /// </summary>
        private readonly BehaviorSubject<Guid?> _activeWindowStream = new BehaviorSubject<Guid?>(null);
        private readonly ConcurrentDictionary<long, Guid> _windowDictionary = new ConcurrentDictionary<long, Guid>();

        public WindowTracker(IExcelApplicationProxy excelApplicationProxy)
        {
            excelApplicationProxy.ActiveWindowProxyStream.Subscribe(OnWindowChanged);
        }

        private void OnWindowChanged(IExcelWindowProxy w)
        {
            // Publication runs on a thread-pool task, so ActiveWindow may briefly lag the proxy's
            // stream.
            Task.Run(() => _activeWindowStream.OnNext(w == null
                ? (Guid?) null
                : _windowDictionary.GetOrAdd(w.WindowHandle, l => Guid.NewGuid())));
        }

        public IObservable<Guid?> ActiveWindowStream => _activeWindowStream;

        public Guid? ActiveWindow => _activeWindowStream.Value;

        public bool TryGetWindowHandle(Guid windowId, out long windowHandle)
        {
            // Scans a snapshot for the Guid; with no match the default pair has Key 0, so
            // windowHandle is set to 0 and the method returns false.
            var pair = _windowDictionary.ToArray().FirstOrDefault(kvp => kvp.Value == windowId);
            windowHandle = pair.Key;
            return pair.Key != default(long);
        }

        public bool TryGetWindowId(long windowsHandle, out Guid windowId)
        {
            return _windowDictionary.TryGetValue(windowsHandle, out windowId);
        }
    }
}
