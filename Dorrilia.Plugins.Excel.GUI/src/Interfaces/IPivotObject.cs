/*
 * A disposable pivot dimension with child items and member views of all children and of selected
 * children. It carries filter state that ClearFilter resets, and CheckAll plus SelectAllCommand
 * handle bulk selection. ToIPivotable converts it.
 */
using Dorrilia.Plugins.Data.Models;
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace Dorrilia.Plugins.Excel.GUI.Interfaces
{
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
}
