/*
 * Drives a single-choice picker over a dimension's members. A flat member list, linked by parent
 * ids, becomes a tree of PivotObjectItem nodes plus a flat list of every node, and one node is
 * kept as SelectedMember. Choosing a node marks only that node selected, closes the popup and
 * raises OnPageSelectorChanged with the underlying DimensionMember. A preview handler stops the
 * current choice from being toggled off. Setting Filter rebuilds FilteredChildren from the
 * branches whose names contain the text.
 */
using System.Collections.Generic;
using System.Linq;

namespace Dorrilia.Addins.Excel.Classes
{
	public class PageSelector : global::Dorrilia.UI.ViewModels.BaseViewModel
	{
		private global::Quatavio.Service.Client.BModel.Dimension _dimension;
		private int _memberCount;
		private global::Dorrilia.Addins.Excel.Classes.PivotObjectItem _selectedMember;
		private global::System.Collections.Generic.List<global::Dorrilia.Addins.Excel.Classes.PivotObjectItem> _filteredChildren;
		private string _filter;
		private bool _hasFilter;
		private bool _isOpen;
		public event global::Dorrilia.Addins.Excel.Classes.PageSelectorChangedEvent OnPageSelectorChanged;
		public global::System.Windows.Input.ICommand ClearFilterCommand { get; private set; }
		public global::System.Windows.Input.ICommand OpenClosePopupCommand { get; private set; }
		public global::Quatavio.Service.Client.BModel.Dimension Dimension
		{
			get
			{
				return this._dimension;
			}
			private set
			{
				if ((global::System.Object) this._dimension == (global::System.Object) value)
				{
					return;
				}
				this._dimension = value;
				if ((global::System.Object) this._dimension == (global::System.Object) null)
				{
					this.Name = "unknown";
					this.Id = -1L;
					return;
				}
				// A LINEITEM dimension shows as "Line Items", the name ModulePivotObject gives
				// itself; any other type uses the dimension's own name. Name and Id raise no
				// change notification.
				this.Name = this._dimension.Type == "LINEITEM" ? "Line Items" : this._dimension.Name;
				this.Id = this._dimension.Id;
			}
		}
		public long Id { get; private set; }
		public string Name { get; private set; }
		public int MemberCount
		{
			get
			{
				return this._memberCount;
			}
			private set
			{
				if (this._memberCount == value)
				{
					return;
				}
				this._memberCount = value;
				this.RaisePropertyChangedEvent("MemberCount");
			}
		}
		public global::System.Collections.Generic.List<global::Dorrilia.Addins.Excel.Classes.PivotObjectItem> Children { get; private set; }
		public global::System.Collections.Generic.List<global::Dorrilia.Addins.Excel.Classes.PivotObjectItem> FilteredChildren
		{
			get
			{
				return this._filteredChildren;
			}
			private set
			{
				if ((global::System.Object) this._filteredChildren == (global::System.Object) value)
				{
					return;
				}
				this._filteredChildren = value;
				this.RaisePropertyChangedEvent("FilteredChildren");
			}
		}
		public string Filter
		{
			get
			{
				return this._filter;
			}
			set
			{
				if (this._filter == value)
				{
					return;
				}
				this._filter = value;
				// HasFilter is set before the Filter notification is raised, and FilteredChildren
				// is rebuilt after it on every text change. Clearing to an empty string sets
				// FilteredChildren to null.
				this.HasFilter = this._filter != string.Empty;
				this.RaisePropertyChangedEvent("Filter");
				this.FilteredChildren = this.BuildFilteredChildrenList();
			}
		}
		public bool HasFilter
		{
			get
			{
				return this._hasFilter;
			}
			private set
			{
				if (this._hasFilter == value)
				{
					return;
				}
				this._hasFilter = value;
				this.RaisePropertyChangedEvent("HasFilter");
			}
		}
		public global::Dorrilia.Addins.Excel.Classes.PivotObjectItem SelectedMember
		{
			get
			{
				return this._selectedMember;
			}
			private set
			{
				// The flat list holds nodes at every depth, and every node in it is set false
				// except the chosen one. Nodes are compared by reference.
				if ((global::System.Object) this._selectedMember != (global::System.Object) value)
				{
					this._selectedMember = value;
					this._flatChildList.ForEach((global::System.Action<global::Dorrilia.Addins.Excel.Classes.PivotObjectItem>) ((x) => x.Selected = (object) x == (object) this._selectedMember));
					this.RaisePropertyChangedEvent("SelectedMember");
				}
				// These steps run even when the same node is assigned again, so choosing the
				// current member again still closes the popup and notifies any subscribers. The
				// payload is cast to DimensionMember because BuildPivotObjectItem stores the
				// member there.
				this.IsPopupOpen = false;
				this.OnPageSelectorChanged?.Invoke((global::System.Object) this, (global::System.Object) this._selectedMember != null ? (global::Quatavio.Service.Client.BModel.DimensionMember) this._selectedMember.DorriliaObject : (global::Quatavio.Service.Client.BModel.DimensionMember) null);
			}
		}
		public bool IsPopupOpen
		{
			get
			{
				return this._isOpen;
			}
			set
			{
				if (this._isOpen == value)
				{
					return;
				}
				this._isOpen = value;
				this.RaisePropertyChangedEvent("IsPopupOpen");
			}
		}
		/// <summary>
		/// Holds every node built by BuildChildrenList, with children added before their parents.
		/// It is what makes selection by Id work at any depth and what the single-selection sweep
		/// walks.
		/// </summary>
		private global::System.Collections.Generic.List<global::Dorrilia.Addins.Excel.Classes.PivotObjectItem> _flatChildList = new global::System.Collections.Generic.List<global::Dorrilia.Addins.Excel.Classes.PivotObjectItem>();
		public PageSelector()
		{
			// ClearFilter can run only while HasFilter is true; the popup toggle can always run.
			this.ClearFilterCommand = (global::System.Windows.Input.ICommand) new global::Dorrilia.UI.Classes.RelayCommand((global::System.Action<object>) ((x) => this.ClearFilter()), new global::System.Predicate<object>(this.CanExecute_ClearFilter));
			this.OpenClosePopupCommand = (global::System.Windows.Input.ICommand) new global::Dorrilia.UI.Classes.RelayCommand((global::System.Action<object>) ((x) => this.OpenClosePopup()), new global::System.Predicate<object>(this.CanExecute_OpenClosePopup));
		}
		public PageSelector(global::Quatavio.Service.Client.BModel.Dimension dimension) : this()
		{
			this.Dimension = dimension;
		}
		public PageSelector(global::Quatavio.Service.Client.BModel.Dimension dimension, global::System.Collections.Generic.List<global::Quatavio.Service.Client.BModel.DimensionMember> members, global::Quatavio.Service.Client.BModel.DimensionMember selectedMember) : this(dimension)
		{
			// The chained constructor already assigned this dimension, so this assignment returns
			// early on the reference check.
			this.Dimension = dimension;
			this.Children = this.BuildChildrenList(members);
			// The wanted member is looked up by Id in the flat list, so it may sit at any depth.
			// If it is null or absent, the first top-level node is chosen. With member 1 and its
			// child 2, asking for 2 selects the child and asking for 9 selects member 1. With no
			// members nothing is selected.
			if (this.Children != null && this.Children.Any<global::Dorrilia.Addins.Excel.Classes.PivotObjectItem>())
			{
				this.SelectedMember = selectedMember == null || this._flatChildList.FirstOrDefault<global::Dorrilia.Addins.Excel.Classes.PivotObjectItem>((global::System.Func<global::Dorrilia.Addins.Excel.Classes.PivotObjectItem, bool>) ((x) => x.Id == selectedMember.Id)) == null ? this.Children[0] : this._flatChildList.FirstOrDefault<global::Dorrilia.Addins.Excel.Classes.PivotObjectItem>((global::System.Func<global::Dorrilia.Addins.Excel.Classes.PivotObjectItem, bool>) ((x) => x.Id == selectedMember.Id));
			}
		}
		private void ClearFilter()
		{
			this.Filter = string.Empty;
		}
		private bool CanExecute_ClearFilter(object obj)
		{
			return this.HasFilter;
		}
		private void OpenClosePopup()
		{
			this.IsPopupOpen = !this.IsPopupOpen;
		}
		private bool CanExecute_OpenClosePopup(object obj)
		{
			return true;
		}
		private global::System.Collections.Generic.List<global::Dorrilia.Addins.Excel.Classes.PivotObjectItem> BuildChildrenList(global::System.Collections.Generic.List<global::Quatavio.Service.Client.BModel.DimensionMember> members)
		{
			int depth;
			List<global::Quatavio.Service.Client.BModel.DimensionMember> list2;
			// The flat list is emptied first so a rebuild keeps no nodes from an earlier list.
			// Null or empty input sets MemberCount to 0 and returns null.
			this._flatChildList.Clear();
			if (members == null || !members.Any<global::Quatavio.Service.Client.BModel.DimensionMember>())
			{
				this.MemberCount = 0;
				return (List<global::Dorrilia.Addins.Excel.Classes.PivotObjectItem>) null;
			}
			// Working on a copy keeps the caller's list intact while RemoveAll consumes members as
			// they are placed.
			List<global::Quatavio.Service.Client.BModel.DimensionMember> list = members.ToList<global::Quatavio.Service.Client.BModel.DimensionMember>();
			this.MemberCount = list.Count;
			// Members without a parent become the first top-level nodes. Building each one removes
			// all of its descendants from the copy.
			List<global::Dorrilia.Addins.Excel.Classes.PivotObjectItem> retVal = list.Where<global::Quatavio.Service.Client.BModel.DimensionMember>((global::System.Func<global::Quatavio.Service.Client.BModel.DimensionMember, bool>) ((x) => !x.Parent.HasValue)).ToList<global::Quatavio.Service.Client.BModel.DimensionMember>().Select<global::Quatavio.Service.Client.BModel.DimensionMember, global::Dorrilia.Addins.Excel.Classes.PivotObjectItem>((global::System.Func<global::Quatavio.Service.Client.BModel.DimensionMember, global::Dorrilia.Addins.Excel.Classes.PivotObjectItem>) ((x) => this.BuildPivotObjectItem(x, list, this._flatChildList))).ToList<global::Dorrilia.Addins.Excel.Classes.PivotObjectItem>();
			// Roots stay in the copy because BuildPivotObjectItem removes only children, so they
			// are dropped here. Whatever remains has a parent that was never reached.
			list.RemoveAll((global::System.Predicate<global::Quatavio.Service.Client.BModel.DimensionMember>) ((x) => !x.Parent.HasValue));
			// Leftovers are placed one depth at a time, shallowest first, each as an extra
			// top-level node that collects its own descendants. Example: A (no parent), B (parent
			// A, depth 1), C (parent 7, depth 2), D (parent C, depth 3). This gives A with child
			// B, then C with child D; MemberCount is 4 and the result is [A, C].
			while (list.Any<global::Quatavio.Service.Client.BModel.DimensionMember>())
			{
				depth = list.Min<global::Quatavio.Service.Client.BModel.DimensionMember>((global::System.Func<global::Quatavio.Service.Client.BModel.DimensionMember, int>) ((x) => x.Depth));
                list2 = list.Where<global::Quatavio.Service.Client.BModel.DimensionMember>((global::System.Func<global::Quatavio.Service.Client.BModel.DimensionMember, bool>) ((x) => x.Depth == depth)).ToList<global::Quatavio.Service.Client.BModel.DimensionMember>();
				list.RemoveAll((global::System.Predicate<global::Quatavio.Service.Client.BModel.DimensionMember>) ((x) => x.Depth == depth));
				retVal.AddRange(list2.Select<global::Quatavio.Service.Client.BModel.DimensionMember, global::Dorrilia.Addins.Excel.Classes.PivotObjectItem>((global::System.Func<global::Quatavio.Service.Client.BModel.DimensionMember, global::Dorrilia.Addins.Excel.Classes.PivotObjectItem>) ((it) => this.BuildPivotObjectItem(it, list, this._flatChildList))));
			}
			return retVal;
		}
		private global::Dorrilia.Addins.Excel.Classes.PivotObjectItem BuildPivotObjectItem(global::Quatavio.Service.Client.BModel.DimensionMember member, global::System.Collections.Generic.List<global::Quatavio.Service.Client.BModel.DimensionMember> members, global::System.Collections.Generic.List<global::Dorrilia.Addins.Excel.Classes.PivotObjectItem> flatList)
		{
			// The display text prefers Label and falls back to Name when the label is null or
			// empty.
			global::Dorrilia.Addins.Excel.Classes.PivotObjectItem pivotObjectItem = new global::Dorrilia.Addins.Excel.Classes.PivotObjectItem(member.Id, string.IsNullOrEmpty(member.Label) ? member.Name : member.Label, (object) member);
			pivotObjectItem.OnPreviewSelectionChange += new global::Dorrilia.Addins.Excel.Classes.PreviewSelectionChangedEvent(pivotItem_PreviewSelectionChange);
			pivotObjectItem.OnSelectionChanged += new global::Dorrilia.Addins.Excel.Classes.SelectionChangedEvent(pivotItem_SelectionChanged);
			// Direct children are the members whose Parent equals this Id; a null Parent never
			// matches. They are removed from the shared list before recursing, so each member
			// lands under one node and later passes skip it.
			List<global::Quatavio.Service.Client.BModel.DimensionMember> list = members.Where<global::Quatavio.Service.Client.BModel.DimensionMember>((global::System.Func<global::Quatavio.Service.Client.BModel.DimensionMember, bool>) ((x) =>
			{
				long? nullable = x.Parent;
				long num = member.Id;
				return nullable.GetValueOrDefault() == num && nullable.HasValue;
			})).ToList<global::Quatavio.Service.Client.BModel.DimensionMember>();
			members.RemoveAll((global::System.Predicate<global::Quatavio.Service.Client.BModel.DimensionMember>) ((x) =>
			{
				long? nullable = x.Parent;
				long num = member.Id;
				return nullable.GetValueOrDefault() == num && nullable.HasValue;
			}));
            pivotObjectItem.Children = list.Select<global::Quatavio.Service.Client.BModel.DimensionMember, global::Dorrilia.Addins.Excel.Classes.PivotObjectItem>((global::System.Func<global::Quatavio.Service.Client.BModel.DimensionMember, global::Dorrilia.Addins.Excel.Classes.PivotObjectItem>) ((x) => this.BuildPivotObjectItem(x, members, flatList))).ToList<global::Dorrilia.Addins.Excel.Classes.PivotObjectItem>();
			flatList.Add(pivotObjectItem);
			return pivotObjectItem;
		}
		public void pivotItem_SelectionChanged(object sender, bool newSelectionState)
		{
			// Deselection events are ignored, and only a node turning selected becomes
			// SelectedMember. A sender that is not a PivotObjectItem sets it to null.
			if (!newSelectionState)
				return;
			this.SelectedMember = sender as global::Dorrilia.Addins.Excel.Classes.PivotObjectItem;
		}
		public void pivotItem_PreviewSelectionChange(object sender, bool newState, ref bool canChange)
		{
			// With nothing selected, every change is allowed. Otherwise the change is refused only
			// for the node whose Id matches the current choice, in either direction because
			// newState is not read. This is why clicking the chosen member cannot switch it off.
			if (this.SelectedMember == null)
				return;
			global::Dorrilia.Addins.Excel.Classes.PivotObjectItem pivotObjectItem = sender as global::Dorrilia.Addins.Excel.Classes.PivotObjectItem;
			if (pivotObjectItem == null)
				return;
			canChange = this.SelectedMember.Id != pivotObjectItem.Id;
		}
		private global::System.Collections.Generic.List<global::Dorrilia.Addins.Excel.Classes.PivotObjectItem> BuildFilteredChildrenList()
		{
			// Returns null rather than an empty list when the filter is empty or there is no tree.
			// Otherwise it holds the top-level nodes whose branch contains a match.
			if (string.IsNullOrEmpty(this.Filter))
			{
				return (global::System.Collections.Generic.List<global::Dorrilia.Addins.Excel.Classes.PivotObjectItem>) null;
			}
			if (this.Children == null)
			{
				return (global::System.Collections.Generic.List<global::Dorrilia.Addins.Excel.Classes.PivotObjectItem>) null;
			}
			List<global::Dorrilia.Addins.Excel.Classes.PivotObjectItem> result = new List<global::Dorrilia.Addins.Excel.Classes.PivotObjectItem>();
            foreach (global::Dorrilia.Addins.Excel.Classes.PivotObjectItem pivotObjectItem in this.Children)
            {
                global::Dorrilia.Addins.Excel.Classes.PivotObjectItem child = this.BuildFilteredChildList(pivotObjectItem, this.Filter);
                if (child != null)
                {
                    result.Add(child);
                }

            }
            return result;
		}
		/// <summary>
		/// Returns the node itself, not a copy, when its Name contains the filter (ignoring case)
		/// or any descendant matches. For filter "north", a non-matching "Regions" node with child
		/// "North East" is returned with that child attached through AddFilteredChild.
		/// </summary>
		private global::Dorrilia.Addins.Excel.Classes.PivotObjectItem BuildFilteredChildList(global::Dorrilia.Addins.Excel.Classes.PivotObjectItem item, string filter)
		{
			if (item == null)
			{
				return (global::Dorrilia.Addins.Excel.Classes.PivotObjectItem) null;
			}
			// Results from an earlier filter are cleared first, so children attached under a
			// previous filter text do not linger.
			item.ClearFilteredChildrenList();
			global::Dorrilia.Addins.Excel.Classes.PivotObjectItem pivotObjectItem = (global::Dorrilia.Addins.Excel.Classes.PivotObjectItem) null;
			if (item.Name.IndexOf(filter, global::System.StringComparison.OrdinalIgnoreCase) >= 0)
				pivotObjectItem = item;
			if (item.Children == null || !item.Children.Any<global::Dorrilia.Addins.Excel.Classes.PivotObjectItem>())
			{
				return pivotObjectItem;
			}
            // Every child is visited even after a match, so all matching descendants get attached,
            // not only the first.
            foreach (global::Dorrilia.Addins.Excel.Classes.PivotObjectItem child in item.Children)
            {
                global::Dorrilia.Addins.Excel.Classes.PivotObjectItem pivotObjectItem2 = this.BuildFilteredChildList(child, filter);
                if (pivotObjectItem2 != null)
                {
                    if (pivotObjectItem == null)
                    {
                        pivotObjectItem = item;
                    }

                    pivotObjectItem.AddFilteredChild(pivotObjectItem2);
                }

            }

            return pivotObjectItem;
		}
	}
}
