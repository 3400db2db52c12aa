/*
 * Shows a remap dialog when the open workbook holds connections that need remapping. Each
 * workbook-load message is combined with the latest user, and after a one-second delay the sheets
 * are checked for tracked connections that the validator reports as unmapped. When any are found,
 * a show-dialog message lists them, and a subscription waits for the matching hide message. Until
 * that hide message arrives, the lock and disposable state block any further dialog request.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.Integrations.Common.UI.Messages;
using Dorrilia.Integrations.Connection;
using Dorrilia.Integrations.Connection.Interfaces;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Excel.GUI.Interfaces;
using Dorrilia.Plugins.Excel.GUI.Messages;
using Dorrilia.Spreadsheet.Excel.Connection;
using IConnectionValidator = Dorrilia.Integrations.Connection.Interfaces.IConnectionValidator;

namespace Dorrilia.Plugins.Excel.GUI.Controllers
{
    public class WorkbookConnectionValidator
    {
        private readonly IObservable<User> _userStream;
        private readonly IExcelConnection _excelConnection;
        private readonly IConnectionSheetTracker _connectionSheetTracker;
        private readonly IConnectionValidator _connectionValidator;
        private readonly IReactiveMessageQueue _messageQueue;

        /// <summary>
        /// Used as the slot on the first dialog request only; later requests swap in a fresh
        /// instance once this one is disposed.
        /// </summary>
        protected virtual SingleAssignmentDisposable RemapConnectionsDialogDisposable { get; } = new SingleAssignmentDisposable();
        private readonly object _dialogDisposableLock = new object();
        private SingleAssignmentDisposable _currentDialogDisposable;


        public WorkbookConnectionValidator(IObservable<User> userStream, IExcelConnection excelConnection, IConnectionSheetTracker connectionSheetTracker, IConnectionValidator connectionValidator, IReactiveMessageQueue messageQueue)
        {
            _userStream = userStream;
            _excelConnection = excelConnection;
            _connectionSheetTracker = connectionSheetTracker;
            _connectionValidator = connectionValidator;
            _messageQueue = messageQueue;

            _messageQueue.MessageStream<OnWorkbookLoadedMessage>()
                .CombineLatest(_userStream.StartWith(default(User)), (m, u) => u)
                .Subscribe(o =>
                {
                    Task.Run(async () =>
                    {
                        await Task.Delay(1000);
                        await OnUserChangedAsync(o);
                    });
                });
        }

        internal virtual async Task<bool> OnUserChangedAsync(User user)
        {
            if (user == null)
            {
                return false;
            }

            // Sheets with no tracked connection yield null and are dropped, so a workbook of
            // untracked sheets returns false below.
            var connections = (await _excelConnection.GetSheets())
                .Select(s => _connectionSheetTracker.GetConnection(s.sheetId))
                .Where(c => c != null)
                .ToList();

            if (!connections.Any())
            {
                return false;
            }

            if (_connectionValidator.HasUnmappedConnections(connections))
            {
                lock(_dialogDisposableLock)
                {
                    // Null until the first dialog is shown, so the property supplies the initial
                    // slot.
                    var current = _currentDialogDisposable ?? RemapConnectionsDialogDisposable;
                    // A null Disposable means the slot was never assigned. IsDisposed means the
                    // previous dialog was hidden. Otherwise a dialog is still open and nothing is
                    // published.
                    if (current.Disposable == null || current.IsDisposed)
                    {
                        if (current.IsDisposed)
                        {
                            // A disposed SingleAssignmentDisposable would dispose any newly
                            // assigned subscription at once, so a new one is needed.
                            current = new SingleAssignmentDisposable();
                        }
                        _currentDialogDisposable = current;
                        current.Disposable = _messageQueue.MessageStream<HideRemapConnectionsDialogMessage>()
                            .Subscribe(m =>
                            {
                                // Disposing both ends the wait for the hide message and marks the
                                // slot disposed, so the next check may show the dialog again.
                                current.Dispose();
                            });

                        _messageQueue.Publish(new ShowRemapConnectionsDialogMessage(_connectionValidator.GetUnmappedConnection(connections).Cast<IConnection>()));
                        return true;
                    }

                    return false;
                }
            }

            return false;
        }
    }
}
