/*
 * Tracks one connection's progress state, messages, counters and selection for a progress list
 * during a create, refresh or group sync. State and IsSelected raise their events only when the
 * value actually changes, passing this object. Value and Maximum raise nothing, and Messages
 * notifies only through its own collection events. Reset returns the object to its starting
 * progress so it can be reused.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using Dorrilia.CoreLib.Maths2d;
using Dorrilia.Integrations.Connection;
using Dorrilia.Plugins.Business;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Excel.GUI.Enumerations;
using Dorrilia.Plugins.Excel.GUI.Interfaces;
using Dorrilia.Spreadsheet.Sheet;

namespace Dorrilia.Plugins.Excel.GUI
{
    /// <summary>
    /// Progress and display state of one connection and its sheet during a create, refresh or write.
    /// </summary>
    public class ConnectionData : IConnectionData
    {
        private RefreshProgressState _state;
        private bool _isSelected;

        /// <summary>
        /// Changes defaults to an empty list. SheetPrefix is filled only when both a connection and
        /// a tracker are given and the tracker knows the connection's Guid; otherwise it stays
        /// null.
        /// </summary>
        public ConnectionData(ISheet sheet, DorriliaConnection connection, ProgressType progressType,
            IConnectionSheetTracker sheetTracker = null, List<string> changes = null)
        {
            Sheet = sheet;
            Connection = connection;
            ProgressType = progressType;
            Changes = changes ?? new List<string>();
            if (connection != null && sheetTracker != null && sheetTracker.TryGetSheetMetaData(connection.Guid, out var metaData))
            {
                SheetPrefix = metaData.SheetTabPrefix;
            }
        }

        public event StateChangedEventHandler StateChanged;
        public event IsSelectedChangedEventHandler IsSelectedChanged;

        public ISheet Sheet { get; set; }
        public DorriliaConnection Connection { get; set; }
        public string SheetPrefix { get; set; }
        public ImmutableVector StartingCell { get; set; }
        public ProgressType ProgressType { get; }
        public List<string> Changes { get; set; }
        public (IList<IPivotable> PivotableDimensions, IDictionary<IPivotable, IList<IDimensionMetaData>> MemberData)? DimensionsAndMembers { get; set; }
        public Color ConnectionColor { get; set; }
        public ObservableCollection<string> Messages { get; set; } = new ObservableCollection<string>();
        public double Maximum { get; set; }
        public double Value { get; set; }

        /// <summary>
        /// Create maps to CreateNew and GroupSync to GroupSync. Every other progress type, Refresh
        /// included, counts as Refresh.
        /// </summary>
        public OperationType TypeOfOperation =>
            ProgressType == ProgressType.Create ? OperationType.CreateNew
            : ProgressType == ProgressType.GroupSync ? OperationType.GroupSync
            : OperationType.Refresh;

        /// <summary>
        /// The report is built anew on every read and is null when there is no connection.
        /// </summary>
        public IList<ConnectionChange> ChangeReport => Connection?.GenerateChangeReport();

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (_isSelected == value) return;
                _isSelected = value;
                IsSelectedChanged?.Invoke(this);
            }
        }

        public RefreshProgressState State
        {
            get => _state;
            set
            {
                if (_state == value) return;
                _state = value;
                StateChanged?.Invoke(this);
            }
        }

        public void AddMessage(string message) => Messages.Add(message);

        public void Report(RefreshProgressState value) => State = value;

        public void Reset()
        {
            Value = 0;
            Messages.Clear();
            // Setting State back to the default raises StateChanged only if the state was not
            // already the default.
            State = default(RefreshProgressState);
        }
    }
}
