/*
 * Holds one connection's working state during an operation: its sheet, connection, starting cell,
 * selection with its change event, progress and operation kinds, and collected changes. It
 * inherits IConnectionDataDisplay and IProgress<RefreshProgressState>, so one instance can be
 * passed wherever progress is reported. DimensionsAndMembers is a nullable tuple, so readers check
 * HasValue first.
 */
using System;
using System.Collections.Generic;
using Dorrilia.Integrations.Connection;
using Dorrilia.Plugins.Business;
using Dorrilia.Plugins.Excel.GUI.Classes;
using Dorrilia.CoreLib.Maths2d;
using Dorrilia.Plugins.Excel.GUI.Enumerations;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Spreadsheet.Sheet;

namespace Dorrilia.Plugins.Excel.GUI.Interfaces
{
    public interface IConnectionData : IProgress<RefreshProgressState>, IConnectionDataDisplay
    {
        ISheet Sheet { get; set; }
        DorriliaConnection Connection { get; set; }
        string SheetPrefix { get; set; }
        ImmutableVector StartingCell { get; set; }
        bool IsSelected { get; set; }
        event IsSelectedChangedEventHandler IsSelectedChanged;        
        ProgressType ProgressType { get; }
        OperationType TypeOfOperation { get; }
        List<string> Changes { get; set; }
        (IList<IPivotable> PivotableDimensions, IDictionary<IPivotable, IList<IDimensionMetaData>> MemberData)? DimensionsAndMembers { get; set; }
        IList<ConnectionChange> ChangeReport { get; }

    }
}
