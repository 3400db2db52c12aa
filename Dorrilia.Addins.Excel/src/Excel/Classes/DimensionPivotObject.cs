/*
 * View model for one dimension in a pivot picker. It wraps a Dimension and its members as a tree
 * of PivotObjectItem nodes, plus a flat list of the nodes built from that tree. The member-list
 * constructors make parentless members the roots and attach children recursively by Parent id.
 * Each node's selection change adjusts SelectedCount, which raises the static SelectionChanged
 * event. Setting Filter rebuilds FilteredChildren, keeping matching nodes and the ancestors of
 * matches. SelectAll toggles all nodes, or only the nodes that match the filter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Dorrilia.UI.Classes;
using Dorrilia.UI.ViewModels;
using Dorrilia.Addins.Excel.Interfaces;
using Quatavio.Service.Client.BModel;

namespace Dorrilia.Addins.Excel.Classes
{
    public class DimensionPivotObject : BaseViewModel, IPivotObject
    {
        private Guid _workspaceId = Guid.Empty;
        private Guid _modelId = Guid.Empty;
        private long _moduleId;
        private Dimension _dimension;
        /// <summary>
        /// Holds every node built by BuildPivotObjectItem, roots and descendants, in post-order.
        /// SelectAll, selection restore and the ...AsMembers properties read this list, not
        /// Children.
        /// </summary>
        private List<PivotObjectItem> _flatChildList = new List<PivotObjectItem>();
        private List<PivotObjectItem> _filteredChildren;
        private string _filter;
        private bool _hasFilter;
        private int _selectedCount;
        private bool _childrenAreFiltered;
        public ICommand SelectAllCommand { get; private set; }
        public ICommand ClearFilterCommand { get; private set; }

        /// <summary>
        /// The event is static, so one handler hears selection-count changes from every instance;
        /// the sender is the instance whose count changed.
        /// </summary>
        public static event SelectionChangedEventHandler SelectionChanged;

        public static explicit operator Dimension(DimensionPivotObject obj)
        {
            if (obj == null) { return null; }
            return obj.Dimension;
        }
        public Dimension Dimension
        {
            get { return _dimension; }
            private set
            {
                if (_dimension == value) { return; }
                _dimension = value;
                if (_dimension == null)
                {
                    Name = "unknown";
                    Id = -1;
                    Count = 0;
                }
                else
                {
                    // A dimension of type "LINEITEM" is shown as "Line Items" instead of its own
                    // name.
                    Name = _dimension.Type == "LINEITEM" ? "Line Items" : _dimension.Name;
                    Id = _dimension.Id;
                    Count = _dimension.Size;
                }
            }
        }
        public long Id { get; private set; }
        public string Name { get; private set; }
        public int Count { get; private set; }
        /// <summary>
        /// The count starts at members.Count because every item begins selected, then moves by one
        /// per item selection event. With Count (dimension Size) 10 and 7 selected,
        /// ChildrenAreFiltered becomes true.
        /// </summary>
        public int SelectedCount
        {
            get { return _selectedCount; }
            private set
            {
                if (_selectedCount == value) { return; }

                _selectedCount = value;
                ChildrenAreFiltered = _selectedCount < Count;

                SelectionChanged?.Invoke(this);
                RaisePropertyChangedEvent("SelectedCount");
            }
        }
        public bool ChildrenAreFiltered
        {
            get { return _childrenAreFiltered; }
            private set
            {
                if (_childrenAreFiltered == value) { return; }
                _childrenAreFiltered = value;
                RaisePropertyChangedEvent("ChildrenAreFiltered");
            }
        }
        public List<PivotObjectItem> Children { get; private set; }
        public List<PivotObjectItem> FilteredChildren
        {
            get { return _filteredChildren; }
            private set
            {
                if (_filteredChildren == value) { return; }
                _filteredChildren = value;
                RaisePropertyChangedEvent("FilteredChildren");
            }
        }
        public string Filter 
        {
            get { return _filter; }
            set
            {
                if (_filter == value) { return; }
                _filter = value;
                // HasFilter is updated before FilteredChildren is rebuilt, and the ClearFilter
                // command's can-execute reads it.
                HasFilter = _filter != string.Empty;
                RaisePropertyChangedEvent("Filter");
                FilteredChildren = BuildFilteredChildrenList();
            }
        }
        public bool HasFilter
        {
            get { return _hasFilter; }
            private set { 
                if (_hasFilter == value) { return; }
                _hasFilter = value;
                RaisePropertyChangedEvent("HasFilter");
            }
        }

        public DimensionPivotObject()
        {
            SelectAllCommand = new RelayCommand(x => SelectAll(), CanExecute_SelectAll);
            ClearFilterCommand = new RelayCommand(x => ClearFilter(), CanExecute_ClearFilter);
        }

        /// <summary>
        /// Toggles as a group: if every node in scope is selected, all are deselected; otherwise
        /// all are selected. For example, with 3 of 5 selected the counts differ, so all 5 become
        /// selected. Each actual change fires the item's event and moves SelectedCount by one.
        /// </summary>
        private void SelectAll()
        {
            if (!HasFilter)
            {
                bool newSelectState = _flatChildList.Count != _flatChildList.Count(x => x.Selected);
                _flatChildList.ForEach(x => x.Selected = newSelectState);
            }
            else
            {
                // Uses the same case-insensitive substring match as BuildFilteredChildList, so the
                // scope matches the visible filtered tree.
                IEnumerable<PivotObjectItem> filteredChildList = _flatChildList.Where(x => x.Name.IndexOf(Filter, StringComparison.OrdinalIgnoreCase) >= 0);
                bool newSelectState = filteredChildList.Count() != filteredChildList.Count(x => x.Selected);
                filteredChildList.ToList().ForEach(x => x.Selected = newSelectState);
            }
        }

        /// <summary>
        /// Replaces Children with one flat item per member, named by Name. Unlike
        /// BuildChildrenList, it does not nest by Parent, does not subscribe to selection changes,
        /// and does not add to the flat list.
        /// </summary>
        public void AddChildren(List<DimensionMember> members)
        {
            List<PivotObjectItem> children = new List<PivotObjectItem>();
            foreach (DimensionMember member in members)
            {
                children.Add(new PivotObjectItem(member.Id, member.Name, member));
            }

            Children = children;
        }

        public void ClearFilter()
        {
            Filter = string.Empty;
        }

        private bool CanExecute_SelectAll(object obj)
        {
            return true;
        }
        private bool CanExecute_ClearFilter(object obj)
        {
            return HasFilter;
        }

        public DimensionPivotObject(Dimension dimension) : this()
        {
            Dimension = dimension;
        }
        public DimensionPivotObject(Guid workspaceId, Guid modelId, long moduleId, Dimension dimension, List<DimensionMember> members)
            : this(workspaceId, modelId, moduleId, dimension, members, null)
        {
        }
        /// <summary>
        /// When selectedMembers is given, every built node is set to selected only if its id
        /// appears in the list. For example, ids {3,7} against nodes 3, 5 and 7 deselects node 5,
        /// dropping SelectedCount from 3 to 2.
        /// </summary>
        public DimensionPivotObject(Guid workspaceId, Guid modelId, long moduleId, Dimension dimension, List<DimensionMember> members, List<long> selectedMembers = null) : this()
        {
            _workspaceId = workspaceId;
            _modelId = modelId;
            _moduleId = moduleId;
            Dimension = dimension;
            // BuildChildrenList removes entries from members as it consumes them, so the caller's
            // list is modified.
            Children = BuildChildrenList(members);
            if (selectedMembers == null)
            {
                return;
            }

            // Copied so that removing matched ids does not alter the caller's list.
            List<long> sm = selectedMembers.ToList();

            foreach (PivotObjectItem child in _flatChildList)
            {
                child.Selected = sm.Contains(child.Id);
                sm.Remove(child.Id);
            }
        }
        /// <summary>
        /// Unlike the other member-list constructor, this one neither checks for a null dimension
        /// nor clears the flat list first. The repeated Dimension assignment is a no-op because the
        /// setter returns on equality.
        /// </summary>
        public DimensionPivotObject(Dimension dimension, List<DimensionMember> members) : this(dimension)
        {
            Dimension = dimension;
            if (members == null || !members.Any()) { return; }
            SelectedCount = members.Count;
            List<DimensionMember> hierarchicalMembers = members.Where(x => x.Parent == null).ToList();
            members.RemoveAll(x => x.Parent == null);

            Children = hierarchicalMembers.Select(x => BuildPivotObjectItem(x, members, _flatChildList)).ToList();
        }

        public Dimension ToDimension()
        {
            return (Dimension)this;
        }

        public List<DimensionMember> ChildrenAsMembers
        {
            get { return _flatChildList.Select(x => (DimensionMember)x.DorriliaObject).ToList(); }
        }
        public List<DimensionMember> SelectedChildrenAsMembers
        {
            get { return _flatChildList.Where(x => x.Selected).Select(x => (DimensionMember)x.DorriliaObject).ToList(); }
        }

        /// <summary>
        /// Returns null when there is no dimension or no members. Otherwise it returns the root
        /// nodes (members with null Parent), with all descendants built and the flat list refilled.
        /// </summary>
        private List<PivotObjectItem> BuildChildrenList(List<DimensionMember> members)
        {
            if (_dimension == null) { return null; }

            _flatChildList.Clear();
            if (members == null || !members.Any()) { return null; }
            SelectedCount = members.Count;
            List<DimensionMember> hierarchicalMembers = members.Where(x => x.Parent == null).ToList();
            members.RemoveAll(x => x.Parent == null);

            return hierarchicalMembers.Select(x => BuildPivotObjectItem(x, members, _flatChildList)).ToList();
        }
        /// <summary>
        /// Prefers Label over Name for display. Each child is removed from the pool once taken, so
        /// a member is attached at most once, and members whose Parent matches no built node never
        /// become items. Nodes are added to the flat list after their children: for A, B (parent A)
        /// and C (parent B), the list is C, B, A.
        /// </summary>
        private PivotObjectItem BuildPivotObjectItem(DimensionMember member, List<DimensionMember> members, List<PivotObjectItem> flatList)
        {
            PivotObjectItem pivotItem = new PivotObjectItem(member.Id, string.IsNullOrEmpty(member.Label) ? member.Name : member.Label, member);
            pivotItem.OnSelectionChanged += pivotItem_SelectionChanged;

            List<DimensionMember> children = members.Where(x => x.Parent == member.Id).ToList();
            members.RemoveAll(x => x.Parent == member.Id);
            pivotItem.Children = children.Select(x => BuildPivotObjectItem(x, members, flatList)).ToList();

            flatList.Add(pivotItem);

            return pivotItem;
        }
        public void pivotItem_SelectionChanged(object sender, bool newSelectionState)
        {
            if (newSelectionState)
            {
                SelectedCount++;
            }
            else
            {
                SelectedCount--;
            }
        }

        /// <summary>
        /// Returns null when the filter is empty or there are no children; otherwise it returns the
        /// filtered roots.
        /// </summary>
        private List<PivotObjectItem> BuildFilteredChildrenList()
        {
            if (string.IsNullOrEmpty(Filter)) { return null; }
            if (Children == null) { return null; }

            List<PivotObjectItem> newFilteredChildren = new List<PivotObjectItem>();
            foreach (PivotObjectItem child in Children)
            {
                PivotObjectItem newFilteredChild = BuildFilteredChildList(child, Filter);
                if (newFilteredChild != null)
                {
                    newFilteredChildren.Add(newFilteredChild);
                }
            }

            return newFilteredChildren;
        }

        /// <summary>
        /// Returns the node itself if its name matches or any descendant matches, and null
        /// otherwise. For A containing a matching B, it returns A with FilteredChildren [B].
        /// </summary>
        private PivotObjectItem BuildFilteredChildList(PivotObjectItem item, string filter)
        {
            if (item == null) { return null; }

            // Clears the previous results first, so repeated filtering does not accumulate stale
            // entries in FilteredChildren.
            item.ClearFilteredChildrenList();

            PivotObjectItem filteredItem = null;

            if (item.Name.IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0)
            {
                filteredItem = item;
            }

            if (item.Children == null || !item.Children.Any()) { return filteredItem; }

            foreach (var child in item.Children)
            {
                var filteredChild = BuildFilteredChildList(child, filter);
                if (filteredChild != null)
                {
                    if (filteredItem == null)
                    {
                        filteredItem = item;
                    }

                    filteredItem.AddFilteredChild(filteredChild);
                }
            }

            return filteredItem;
        }
    }
}
