using System;
using System.Windows;
using System.Windows.Input;

namespace Dorrilia.Office.AddIn.Helpers
{
    /// <summary>
    /// Shows the given cursor (the wait cursor when null) until disposed, then restores the
    /// previous override. Safe to use from a worker thread: it goes through the UI dispatcher.
    /// </summary>
    public sealed class CursorOverride : IDisposable
    {
        private Cursor _previous;

        public CursorOverride(Cursor cursor)
        {
            OnUiThread(() =>
            {
                _previous = Mouse.OverrideCursor;
                Mouse.OverrideCursor = cursor ?? Cursors.Wait;
            });
        }

        public void Dispose()
        {
            OnUiThread(() => Mouse.OverrideCursor = _previous);
        }

        private static void OnUiThread(Action action)
        {
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null) return;
            if (dispatcher.CheckAccess()) action();
            else dispatcher.Invoke(action);
        }
    }
}
