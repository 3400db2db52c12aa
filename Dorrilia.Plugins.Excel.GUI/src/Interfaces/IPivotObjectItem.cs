/*
 * A disposable tree node holding Children and a separate FilteredChildren list, which
 * AddFilteredChild builds and ClearFilteredChildrenList empties. It also has a settable Selected
 * flag and SelectSelfAndChildren for setting itself and its children at once.
 */
using Dorrilia.Plugins.Data.Models;
using System;
using System.Collections.Generic;

namespace Dorrilia.Plugins.Excel.GUI.Interfaces
{
    public interface IPivotObjectItem : IDisposable
    {
        long ID { get; }

        string Name { get; }

        int Count { get; }

        bool Selected { get; set; }

        List<IPivotObjectItem> Children { get; set; }

        List<IPivotObjectItem> FilteredChildren { get; set; }

        IDimensionMetaData DimensionMember { get; }

        void ClearFilteredChildrenList();

        void SelectSelfAndChildren(bool selected);

        void AddFilteredChild(IPivotObjectItem item);

        void SelectDeselectChildren();
    }
}
