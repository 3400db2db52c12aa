/*
 * A group entry that shares the display contract of a single connection and holds child
 * IConnectionData entries, which can be added, removed, read or replaced by index with a bool
 * result. Its IsSelected is bool?, unlike the child's bool, so it can hold null as a third state.
 */
using System;
using System.Collections.Generic;
using Dorrilia.Plugins.Business;
using Dorrilia.Plugins.Excel.GUI.Classes;

namespace Dorrilia.Plugins.Excel.GUI.Interfaces
{
    public interface IGroupedConnectionData : IConnectionDataDisplay
    {
        Guid? GroupId { get; set; }
        void AddChildConnectionData(IConnectionData data);
        void RemoveChildConnectionData(IConnectionData data);
        void RemoveAllChildConnectionData();
        IList<IConnectionData> GetSelectedChildren();
        IList<IConnectionData> GetChildConnectionData();
        bool TryModifyChildInCollection(IConnectionData data, int index);
        int SelectedCount { get; }
        string GroupConnectionName { get; set; }
        bool? IsSelected { get; set; }
    }
}
