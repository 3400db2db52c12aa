/*
 * Holds the tracker's observable state; each setter raises PropertyChanged only when the new value
 * differs, so bindings and WhenAnyValue observers see only real changes.
 */
using System;
using Dorrilia.Integrations.Connection;
using ReactiveUI;

namespace Dorrilia.Plugins.Excel.GUI.ViewModels
{
    /// <summary>
    /// Observable state of the connection tracker: the connection of the active sheet and how many are tracked.
    /// </summary>
    public class ConnectionSheetTrackerViewModel : ReactiveObject
    {
        private DorriliaConnection _activeConnection;
        /// <summary>
        /// Set separately from ActiveConnection; nothing here keeps the connection and its Id in
        /// step.
        /// </summary>
        private Guid? _activeConnectionId;
        private int _connectionCount;
        private long? _activeSheetId;

        public DorriliaConnection ActiveConnection { get => _activeConnection; set => this.RaiseAndSetIfChanged(ref _activeConnection, value); }

        public Guid? ActiveConnectionId { get => _activeConnectionId; set => this.RaiseAndSetIfChanged(ref _activeConnectionId, value); }

        public long? ActiveSheetId { get => _activeSheetId; set => this.RaiseAndSetIfChanged(ref _activeSheetId, value); }

        public int ConnectionCount { get => _connectionCount; set => this.RaiseAndSetIfChanged(ref _connectionCount, value); }
    }
}
