/*
 * Wraps a pivotable object and its member metadata as a selectable tree with a text filter and a
 * select-all toggle. The constructor builds the tree once, hooks each item's selection event and
 * records every node in a flat list. Selection changes then adjust SelectedCount, which updates
 * ChildrenAreFiltered and raises the static MemberSelectionChanged event. Setting Filter rebuilds
 * FilteredChildren as a pruned view of the same items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Dorrilia.Office.AddIn.Classes;
using Dorrilia.Office.AddIn.Interfaces;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Excel.GUI;
using Dorrilia.WPF.UI.Commands;
using Dorrilia.WPF.UI.ViewModels;

namespace Dorrilia.Office.AddIn.ViewModels
{
	public class PivotObjectViewModel : BaseViewModel, IPivotObject, IDisposable
	{
		private IPivotable _dorriliaObj;
		private List<IPivotObjectItem> _filteredChildren;
		private string _filter;
		private bool _hasFilter;
		private int _selectedCount;
		private bool _childrenAreFiltered;

		public ICommand SelectAllCommand { get; private set; }
		public ICommand ClearFilterCommand { get; private set; }

		/// <summary>
		/// Static, so it fires for changes in any instance, including the initial count set in the
		/// constructor.
		/// </summary>
		public static event SelectionChangedEventHandler MemberSelectionChanged;

		//Keeping this explicit cast because it seems safer than the implicit one that RESHARPER recommended
		public static explicit operator Dimension(PivotObjectViewModel obj)
		{
			// Returns the wrapped object when it is already a Dimension; otherwise builds a new
			// one from ID, Name and Count, so a view model built from a null object yields ID -1
			// and the name Line Items.
			if (obj == null)
			{
				return (Dimension)null;
			}

			if (obj._dorriliaObj is Dimension)
			{
				return obj._dorriliaObj as Dimension;
			}
			return new Dimension(obj.ID, obj.Name, obj.Count);
		}

		#region Properties
		public long ID { get; private set; }
		public string Name { get; private set; }
		public int Count { get; private set; }

		public int SelectedCount
		{
			get
			{
				return _selectedCount;
			}
			private set
			{
				if (_selectedCount == value)
				{
					return;
				}

				_selectedCount = value;
				// Count is the total number of members, so with Count 10 and 7 selected this
				// becomes true, and selecting all ten makes it false.
				ChildrenAreFiltered = _selectedCount < Count;

				MemberSelectionChanged?.Invoke(this);

				RaisePropertyChangedEvent("SelectedCount");
			}
		}

		public bool ChildrenAreFiltered
		{
			get
			{
				return _childrenAreFiltered;
			}

			private set
			{
				if (_childrenAreFiltered == value)
				{
					return;
				}

				_childrenAreFiltered = value;
				RaisePropertyChangedEvent("ChildrenAreFiltered");
			}
		}

		public List<IPivotObjectItem> Children { get; private set; }

		public List<IPivotObjectItem> FilteredChildren
		{
			get { return _filteredChildren; }
			private set
			{
				if (_filteredChildren == value)
					return;
				_filteredChildren = value;
				RaisePropertyChangedEvent("FilteredChildren");
			}
		}

		public string Filter
		{
			get { return _filter; }
			set
			{
				if (_filter == value)
					return;
				_filter = value;
				// HasFilter is updated before the rebuild; an empty filter makes FilteredChildren
				// null rather than an empty list.
				HasFilter = (_filter != string.Empty);
				RaisePropertyChangedEvent("Filter");
				FilteredChildren = BuildFilteredChildrenList();
			}
		}

		/// <summary>
		/// Every tree node, in build order where each child precedes its parent; SelectAll and the
		/// member lists read this instead of walking the tree.
		/// </summary>
		private List<IPivotObjectItem> _flatChildList = new List<IPivotObjectItem>();

		public bool HasFilter
		{
			get { return _hasFilter; }
			private set
			{
				if (_hasFilter == value)
					return;
				_hasFilter = value;
				RaisePropertyChangedEvent("HasFilter");
			}
		}
		#endregion

		#region Methods
		public void SelectAll() 
		{
			if (!HasFilter)
			{
				// Toggles: if any item is unselected all become selected, otherwise all are
				// cleared; with three items and one unselected, all three end up selected.
				var newSelectState = _flatChildList.Any(x => !x.Selected);
				_flatChildList.ForEach(x => x.Selected = newSelectState);
				return;
			}

			// With a filter, only items whose own name contains it, ignoring case, are toggled by
			// the same rule, wherever they sit in the tree.
			var subset = _flatChildList.Where(x => x.Name.IndexOf(Filter, StringComparison.OrdinalIgnoreCase) >= 0);
			var newSelectedState = subset.Any(x => !x.Selected);
			subset.ToList().ForEach(x => x.Selected = newSelectedState);
		}

		public void ClearFilter() { Filter = string.Empty; }

		#region Can Execute Methods
		private bool CanExecute_SelectAll(object obj) { return true; }
		private bool CanExecute_SelectAllFiltered(object obj) { return true; }
		private bool CanExecute_ClearFilter(object obj) { return HasFilter; }
		#endregion

		#endregion

		#region Constructors
		public PivotObjectViewModel()
		{
			SelectAllCommand = new RelayCommand(x => SelectAll(), CanExecute_SelectAll);
			ClearFilterCommand = new RelayCommand(x => ClearFilter(), CanExecute_ClearFilter);
		}

		public PivotObjectViewModel(IPivotable pivotableObj, List<IDimensionMetaData> members) : this()
		{
			_dorriliaObj = pivotableObj;
			Name = pivotableObj is null || pivotableObj is Module ? "Line Items" : pivotableObj.Name;
			ID = pivotableObj?.ID ?? -1;
			Count = members?.Count ?? 0;

			if (members == null || !members.Any())
			{
				return;
			}

			SelectedCount = members.Count(x => x.IsSelected);

			//We separate off our direct children nodes (nodes with no parentID) for ease.
			var temporaryMembersList = members.Where(x => !x.ParentID.HasValue).ToList();
			// Removes roots from the caller's list; BuildPivotObjectItem then removes each member
			// it attaches as a descendant, so this constructor consumes the caller's list.
			members.RemoveAll(x => !x.ParentID.HasValue);

			Children = temporaryMembersList.Select(x => BuildPivotObjectItem(x, members, _flatChildList)).ToList();

			//handle none native hierarchies = members without a parent
			while (members.Any())
			{
				// Leftover members have a parent not in the list; the shallowest become extra
				// top-level children carrying their own descendants, so C at depth 2 with a
				// missing parent and D under C yield a root C holding D. Each pass removes at
				// least one member, so the loop ends.
				var depth = members.Min(x => x.Depth);
				temporaryMembersList = members.Where(x => x.Depth == depth).ToList();
				members.RemoveAll(x => x.Depth == depth);

				Children.AddRange(temporaryMembersList.Select(x => BuildPivotObjectItem(x, members, _flatChildList)));
			}
		}
		#endregion

		#region Methods (public)
		public IPivotable ToIPivotable()
		{
			return _dorriliaObj ?? (Dimension) this;  // Falls back to a Dimension built from this view model when no object is wrapped
		}
		#endregion

		#region children methods
		public List<IDimensionMetaData> ChildrenAsMembers
		{
			get
			{
				return _flatChildList.Select(x => x.DimensionMember).ToList();
			}
		}

		public List<IDimensionMetaData> SelectedChildrenAsMembers
		{
			get
			{
				return _flatChildList.Where(x => x.Selected).Select(x => x.DimensionMember).ToList();
			}
		}
		#endregion

		#region Helper methods (private)
		// Generates & populates tree of items 
		private IPivotObjectItem BuildPivotObjectItem(IDimensionMetaData member, List<IDimensionMetaData> temporaryMembersList, List<IPivotObjectItem> flatList)
		{
			// Shows the label when present, else the name. Children are taken out of the shared
			// list before recursing, so each member is placed at most once, and the item joins the
			// flat list after its descendants.
			var item = new PivotObjectItem(member.ID, string.IsNullOrEmpty(member.Label) ? member.Name : member.Label, member);
			item.OnSelectionChanged += pivotItem_SelectionChanged;
			var children = temporaryMembersList.Where(x => x.ParentID == member.ID).ToList();
			temporaryMembersList.RemoveAll(x => x.ParentID == member.ID);
			item.Children = children.Select(x => BuildPivotObjectItem(x, temporaryMembersList, flatList)).ToList();
			flatList.Add(item);

			return item;
		}

		private void pivotItem_SelectionChanged(object sender, bool newSelectionState)
		{
			if (newSelectionState)
				SelectedCount++;
			else
				SelectedCount--;
		}

		private List<IPivotObjectItem> BuildFilteredChildrenList()
		{
			if (string.IsNullOrEmpty(Filter))
				return null;

			if (Children == null)
				return null;

			var retVal = new List<IPivotObjectItem>();
			foreach (var child in Children)
			{
				var filteredChildrenItem = BuildFilteredChildList(child, Filter);
				if (filteredChildrenItem != null)
					retVal.Add(filteredChildrenItem);
			}
			return retVal;
		}

		private IPivotObjectItem BuildFilteredChildList(IPivotObjectItem item, string filter)
		{
			if (item == null)
				return null;

			// Earlier filtered children are cleared on each visited item so results from a
			// previous filter do not linger.
			item.ClearFilteredChildrenList();
			IPivotObjectItem retVal = null;

			// An item is kept if its own name matches or any descendant matches; with filter east,
			// a parent Regions with child North East is kept holding only North East.
			if (item.Name.IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0)
				retVal = item;

			if (item.Children != null && item.Children.Any())
			{
				foreach (var child in item.Children)
				{
					var childItem = BuildFilteredChildList(child, filter);
					if (childItem != null)
					{
						if (retVal == null)
							retVal = item;
						retVal.AddFilteredChild(childItem);
					}
				}
			}
			return retVal;
		}
		#endregion

		#region IDisposable Members

		public void Dispose()
		{
			// Disposes every item, then drops the lists; FilteredChildren holds the same item
			// objects, so its list is only cleared.
			if (_flatChildList != null)
			{
				foreach (var item in _flatChildList)
					item.Dispose();
				_flatChildList.Clear();
				_flatChildList = null;
			}

			if (_filteredChildren != null)
			{
				_filteredChildren.Clear();
				_filteredChildren = null;
			}
		}

		#endregion
	}
}
