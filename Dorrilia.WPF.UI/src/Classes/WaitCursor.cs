using System;
using System.Windows.Input;

namespace Dorrilia.WPF.UI.Classes
{
    /// <summary>
    /// Shows the given cursor over the whole application until disposed, then puts back the one
    /// shown before.
    /// </summary>
    public class WaitCursor : IDisposable
    {
        private readonly Cursor _previousCursor;

        public WaitCursor(Cursor cursor = null)
        {
            _previousCursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = cursor ?? Cursors.Wait;
        }

        public void Dispose()
        {
            Mouse.OverrideCursor = _previousCursor;
        }
    }
}
