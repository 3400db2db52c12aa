/*
 * A disposable tree node holding one dimension member, with a settable selection, its children, a
 * separate filtered-children list and methods to fill or clear that list and to select itself and
 * its children.
 */
using System;
using System.Collections.Generic;
using Dorrilia.Plugins.Data.Models;

namespace Dorrilia.Office.AddIn.Interfaces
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
