/*
 * A disposable pivot entry that exposes its items both as a tree of children and as flat member
 * metadata, together with selected subsets, counts, filter state, a select-all command and
 * conversion to IPivotable.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Dorrilia.Plugins.Data.Models;

namespace Dorrilia.Office.AddIn.Interfaces
{
    public interface IPivotObject : IDisposable
    {
        long ID { get; }

        string Name { get; }

        int Count { get; }

        List<IPivotObjectItem> Children { get; }

        List<IDimensionMetaData> ChildrenAsMembers { get; }

        List<IDimensionMetaData> SelectedChildrenAsMembers { get; }

        int SelectedCount { get; }

        IPivotable ToIPivotable();

        bool HasFilter { get; }

        bool ChildrenAreFiltered { get; }

        void ClearFilter();

        ICommand SelectAllCommand { get; }
    }
}
