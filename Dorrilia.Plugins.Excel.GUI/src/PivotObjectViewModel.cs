/*
 * Turns a pivotable object and its flat list of dimension members into a tree of PivotObjectItem
 * nodes that a UI can select and filter, and keeps a running count of selected members. The
 * constructor makes members with no parent into roots and attaches their descendants recursively,
 * then turns any members left over into extra roots, lowest depth first. Every built item also
 * goes into a flat list, which ToggleAll, CheckAll, the member lists and Dispose work through.
 * Each item's selection change adjusts SelectedCount, which updates ChildrenAreFiltered and raises
 * the static MemberSelectionChanged event. Setting Filter rebuilds FilteredChildren as a pruned
 * copy of the tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Dorrilia.Core.WPF.UI.Commands;
using Dorrilia.Core.WPF.UI.ViewModels;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Excel.GUI.Interfaces;

namespace Dorrilia.Plugins.Excel.GUI
{
  public class PivotObjectViewModel : BaseViewModel, IPivotObject, IDisplayDimension, IDisposable
  {
    #region types

    /// <summary>
    /// Static, so one handler list serves every instance; it is raised on every accepted
    /// SelectedCount change.
    /// </summary>
    public static event SelectionChangedEventHandler MemberSelectionChanged;

    #endregion

    #region Fields

    private IPivotable _dorriliaObj;
    /// <summary>
    /// Holds every built item at any depth, in post-order: each item's descendants are added before
    /// the item itself.
    /// </summary>
    private List<IPivotObjectItem> _flatChildList = new List<IPivotObjectItem>();
    private List<IPivotObjectItem> _filteredChildren;
    private string _filter;
    private bool _hasFilter;
    private int _selectedCount;
    private bool _childrenAreFiltered;

    #endregion

    #region Commands

    public ICommand SelectAllCommand { get; private set; }

    public ICommand ClearFilterCommand { get; private set; }

    #endregion

    #region Explicit operators
    // hack to put a bad model dimension back together. doesn't bring any of the supporting lists
    public static explicit operator Dimension(PivotObjectViewModel obj)
    {
      if (obj == null)
      {
        return null;
      }

      if (obj._dorriliaObj is Dimension)
      {
        return obj._dorriliaObj as Dimension;
      }

      // Reached when the wrapped object is null or not a Dimension, so a new Dimension is built
      // from ID, Name and Count alone.
      return new Dimension(obj.ID, obj.Name, obj.Count);
    }

    #endregion

    #region Properties

    public long ID { get; private set; }
    public string Name { get; private set; }
    public int Count { get; private set; }

    public int SelectedCount
    {
      get { return this._selectedCount; }
      private set
      {
        // When both the old and the new value are zero the setter still runs, so
        // ChildrenAreFiltered and the notifications fire on the constructor's first assignment
        // even when nothing is selected.
        bool isNewValueZero = (this._selectedCount == 0 && value == 0);
        if (this._selectedCount == value && !isNewValueZero)
        {
          return;
        }

        this._selectedCount = value;

        // For example, 3 of 5 selected gives true, and 5 of 5 gives false.
        this.ChildrenAreFiltered = (this._selectedCount < this.Count);
        MemberSelectionChanged?.Invoke(this);

        this.RaisePropertyChangedEvent("SelectedCount");
      }
    }

    public bool ChildrenAreFiltered
    {
      get { return this._childrenAreFiltered; }
      private set
      {
        if (this._childrenAreFiltered == value)
        {
          return;
        }

        this._childrenAreFiltered = value;
        this.RaisePropertyChangedEvent("ChildrenAreFiltered");
      }
    }

    public List<IPivotObjectItem> Children { get; private set; }

    public List<IPivotObjectItem> FilteredChildren
    {
      get { return this._filteredChildren; }
      private set
      {
        if (this._filteredChildren == value)
        {
          return;
        }

        this._filteredChildren = value;
        this.RaisePropertyChangedEvent("FilteredChildren");
      }
    }

    public string Filter
    {
      get { return _filter; }
      set
      {
        if (_filter == value)
        {
          return;
        }

        _filter = value;
        // Any value other than the empty string counts as a filter; ClearFilter sets it back to
        // empty.
        HasFilter = _filter != string.Empty;
        RaisePropertyChangedEvent("Filter");

        // Runs after every change; an empty filter yields null here, so the UI can fall back to
        // Children.
        FilteredChildren = BuildFilteredChildrenList();
      }
    }

    public bool HasFilter
    {
      get { return _hasFilter; }
      private set
      {
        if (_hasFilter == value)
        {
          return;
        }

        _hasFilter = value;
        RaisePropertyChangedEvent("HasFilter");
      }
    }

    /// <summary>
    /// Toggles all the items apparant to the user
    /// </summary>
    internal void ToggleAll()
    {
      bool newSelectState;
      #region if there is no filter, this is easy

      if (HasFilter == false)
      {
        // if there is one or more unselected members, they all need to become selected
        newSelectState = _flatChildList.Any(x => x.Selected == false);

        // Each assignment goes through the item's Selected setter, so preview handlers can refuse
        // it and each accepted change moves SelectedCount by one.
        _flatChildList.ForEach(x => x.Selected = newSelectState);
        return;
      }

      #endregion

      // Get a list of children that have the filter in their name
      var list = _flatChildList.Where(x => x.Name.IndexOf(Filter, StringComparison.OrdinalIgnoreCase) >= 0);

      // if there are one or more unchecked children in the list, they all need to become selected
      // otherwise, they all need to become deselected.
      newSelectState = list.Any(x => x.Selected == false);
      // The search runs over the flat list, so nested items that match are toggled even when their
      // ancestors do not match.
      list.ToList().ForEach(x => x.Selected = newSelectState);
    }

    /// <summary>
    /// Marks all the items of the item as checked
    /// </summary>
    public void CheckAll()
    {
      // Items that are already selected return early in their setter, so SelectedCount is not
      // counted twice.
      _flatChildList.ToList().ForEach(x => x.Selected = true);
    }

    public void ClearFilter()
    {
      Filter = string.Empty;
    }

    #endregion

    #region Constructors

    public PivotObjectViewModel()
    {
      SelectAllCommand = new RelayCommand(x => ToggleAll(), CanExecute_SelectAll);
      ClearFilterCommand = new RelayCommand(x => ClearFilter(), CanExecute_ClearFilter);
    }

    public PivotObjectViewModel(IPivotable pivotableObj, List<IDimensionMetaData> members) : this()
    {
      _dorriliaObj = pivotableObj;
      Name = (pivotableObj == null || pivotableObj is Module) ? "Line Items" : pivotableObj.Name;
      ID = (pivotableObj != null) ? pivotableObj.ID : -1;
      // The count stays zero when there is no pivotable object, even if members are given.
      Count = (pivotableObj != null) ? (members != null) ? members.Count : 0 : 0;

      if (members == null || !members.Any())
      {
        return;
      }

      // Seeds the count from the incoming flags before any items exist; after this, item events
      // adjust it one step at a time.
      SelectedCount = members.Count(x => x.IsSelected);

      var exisitingTuples = members.Where(x => x.ParentID == null).ToList();
      // The caller's list is consumed: roots are removed here and their descendants are removed
      // inside BuildPivotObjectItem.
      members.RemoveAll(x => x.ParentID == null);
      this.Children = exisitingTuples.Select(x => this.BuildPivotObjectItem(x, members, _flatChildList)).ToList();

      if (!members.Any())
      {
        return;
      }
      // Members left at this point have parents that are not in the list. The shallowest of them
      // become extra roots and take their descendants with them. Each pass removes at least one
      // member, so the loop ends.
      while (members.Any())
      {
        int depth = members.Min(x => x.Depth);
        exisitingTuples = members.Where(x => x.Depth == depth).ToList();
        members.RemoveAll(x => x.Depth == depth);
        this.Children.AddRange(exisitingTuples.Select(x => BuildPivotObjectItem(x, members, _flatChildList)));
      }

    }

    #endregion

    #region Methods

    public IPivotable ToIPivotable()
    {
      // With no wrapped object, the explicit operator builds a new Dimension from this view
      // model's ID, Name and Count.
      return _dorriliaObj ?? (Dimension)this;
    }

    public List<IDimensionMetaData> ChildrenAsMembers
    {
      get
      {
        return this._flatChildList.Select(x => x.DimensionMember).ToList();
      }
    }


    public List<IDimensionMetaData> SelectedChildrenAsMembers
    {
      get
      {
        return _flatChildList.Where(x => x.Selected).Select(x => x.DimensionMember).ToList();
      }
    }

    private IPivotObjectItem BuildPivotObjectItem(IDimensionMetaData member, List<IDimensionMetaData> temporaryMembersList, List<IPivotObjectItem> flatList)
    {
      // Shows the Label, falling back to Name when the Label is null or empty.
      PivotObjectItem newItem = new PivotObjectItem(member.ID, string.IsNullOrEmpty(member.Label) ? member.Name : member.Label, member);
      newItem.OnSelectionChanged += pivotItem_SelectionChanged;

      // Children are taken out of the shared list before recursing, so each member is built only
      // once.
      List<IDimensionMetaData> children = temporaryMembersList.Where(x => x.ParentID == member.ID).ToList();

      // removes the processed items from the member lsit
      temporaryMembersList.RemoveAll(x => x.ParentID == member.ID);

      // continue processing the children
      newItem.Children = children.Select(x => BuildPivotObjectItem(x, temporaryMembersList, flatList)).ToList();

      // add this item to the flat list for easier searching
      flatList.Add(newItem);

      return newItem;
    }

    private void pivotItem_SelectionChanged(object sender, bool newSelectionState)
    {
      if (newSelectionState)
      {
        // The count moves one step per item event.
        SelectedCount++;
      }
      else
      {
        SelectedCount--;
      }
    }

    private List<IPivotObjectItem> BuildFilteredChildrenList()
    {
      if (string.IsNullOrEmpty(Filter))
      {
        return null;
      }

      if (Children == null)
      {
        return null;
      }

      List<IPivotObjectItem> returnList = new List<IPivotObjectItem>();


      // The cast holds because every entry in Children is built by BuildPivotObjectItem.
      foreach (PivotObjectItem item in Children)
      {
        IPivotObjectItem child = BuildFilteredChildList(item, Filter);
        if (child != null)
        {
          returnList.Add(child);
        }
      }

      return returnList;
    }

    /// <summary>
    /// Returns the item when its name or any descendant's name contains the filter, ignoring case,
    /// and fills the item's FilteredChildren with only the matching child subtrees. For example,
    /// with filter "nor", a root "Sales" with child "North" is returned and its FilteredChildren is
    /// [North].
    /// </summary>
    private IPivotObjectItem BuildFilteredChildList(IPivotObjectItem item, string filter)
    {
      if (item == null)
      {
        return null;
      }

      // reset the list just in case
      item.ClearFilteredChildrenList();

      IPivotObjectItem returnItem = null;

      if (item.Name.IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0)
      {
        returnItem = item;
      }

      // check to see if we have children.
      if (item.Children == null || !item.Children.Any())
      {
        // A leaf is kept only when its own name matches.
        return returnItem;
      }

      foreach (IPivotObjectItem child in item.Children)
      {
        IPivotObjectItem filteredChild = BuildFilteredChildList(child, filter);
        if (filteredChild != null)
        {
          if (returnItem == null)
          {
            returnItem = item;
          }
          returnItem.AddFilteredChild(filteredChild);
        }
      }

      return returnItem;
    }

    #endregion

    /// <summary>
    /// Determines if a select all can be called.
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    private Boolean CanExecute_SelectAll(Object obj)
    {
      return true;
    }

    private Boolean CanExecute_SelectAllFiltered(Object obj)
    {
      return true;
    }

    /// <summary>
    /// Determines if the Clear filter command can be called.
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    private Boolean CanExecute_ClearFilter(Object obj)
    {
      // Clearing is offered only while a non-empty filter is set.
      return this.HasFilter;
    }

    /// <summary>
    /// Disposes of the item
    /// </summary>
    public void Dispose()
    {
      // The flat list reaches every item at any depth; after the items are disposed, the list is
      // cleared and released.
      if (_flatChildList != null)
      {
        foreach (IPivotObjectItem child in _flatChildList)
        {
          child.Dispose();
        }

        _flatChildList.Clear();
        _flatChildList = null;
      }

      if (_filteredChildren != null)
      {
        _filteredChildren.Clear();
        _filteredChildren = null;
      }
    }
  }
}
