/*
 * Describes a pivot dimension as a tree for selection views. IDisplayDimension supplies a name and
 * a count of selected entries. IPivotObject is the top-level dimension, with children, filtering
 * and select-all. IPivotObjectItem is a node that holds its own children, a filtered subset and a
 * selection flag. Both kinds of node are disposable.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Dorrilia.Plugins.Data.Models;

namespace Dorrilia.Plugins.Excel.GUI.Interfaces
{
    public interface IDisplayDimension
    {
        string Name { get; }
        Int32 SelectedCount { get; }
    }

    public interface IPivotObject : IDisplayDimension, IDisposable
    {
        long ID { get; }
        int Count { get; }
        List<IPivotObjectItem> Children { get; }
        List<IDimensionMetaData> ChildrenAsMembers { get; }
        List<IDimensionMetaData> SelectedChildrenAsMembers { get; }
        IPivotable ToIPivotable();
        bool HasFilter { get; }
        bool ChildrenAreFiltered { get; }
        void ClearFilter();
        ICommand SelectAllCommand { get; }
        void CheckAll();
    }

    public interface IPivotObjectItem : IDisposable
    {
        long ID { get; }
        string Name { get; }
        int Count { get; }
        bool Selected { get; set; }
        List<IPivotObjectItem> Children { get; set; }
        /// <summary>
        /// The filtered subset sits beside Children; items are added to it through AddFilteredChild
        /// and removed through ClearFilteredChildrenList.
        /// </summary>
        List<IPivotObjectItem> FilteredChildren { get; set; }
        IDimensionMetaData DimensionMember { get; }
        void ClearFilteredChildrenList();
        void SelectSelfAndChildren(bool selected);
        void AddFilteredChild(IPivotObjectItem item);
        void SelectDeselectChildren();
    }
}
