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
  public class PivotObjectItem : BaseViewModel, IPivotObjectItem, IDisposable
  {
    #region Delegates
    /// <summary>
    /// Represents the method that will handle the event raised after a selection change is allowed
    /// </summary>
    public event SelectionChangedEvent OnSelectionChanged;

    /// <summary>
    /// Represents the method that will handle the event raised before a selection change is allowed
    /// </summary>
    public event PreviewSelectionChangedEvent OnPreviewSelectionChange;
    #endregion
    #region Commands
    /// <summary>
    /// Command that will toggle the state of the checkbox
    /// </summary>
    public ICommand SelectDeselectCommand { get; private set; }
    #endregion
    #region Properties
    /// <summary>
    /// Gets or sets the ID of the PivotObjectItem
    /// </summary>
    public long ID { get; private set; }

    /// <summary>
    /// The name of the pivot object item
    /// </summary>
    public string Name { get; private set; }

    /// <summary>
    /// The count of children underneath this object item
    /// </summary>
    public int Count
    {
      get
      {
        // Counts only direct children, not all descendants.
        if (this.Children != null)
        {
          return this.Children.Count;
        }
        else
        {
          return 0;
        }
      }
    }

    /// <summary>
    /// Whether or not this item is selected. Also invokes required events for filtered selection as well as selection change
    /// </summary>
    public bool Selected
    {
      get { return this.DimensionMember.IsSelected; }
      set
      {
        // short circuit to prevent infinite recursion
        if (DimensionMember.IsSelected == value)
        {
          return;
        }

        // only try to change if the UI accepts it
        bool canSelectDeselect = true;
        OnPreviewSelectionChange?.Invoke(this, value, ref canSelectDeselect);
        if (canSelectDeselect == false)
        {
          return;
        }

        // The state is stored on the wrapped member, so every item sharing that member shares its
        // selection.
        DimensionMember.IsSelected = value;
        RaisePropertyChangedEvent("Selected");
        // Raised after the store, so listeners see the new value.
        OnSelectionChanged?.Invoke(this, DimensionMember.IsSelected);
      }
    }

    /// <summary>
    /// The children underneath this item
    /// </summary>
    public List<IPivotObjectItem> Children { get; set; }

    /// <summary>
    /// The children underneath this item filtered by the UI
    /// </summary>
    public List<IPivotObjectItem> FilteredChildren { get; set; }

    /// <summary>
    /// Whether or not this item has children
    /// </summary>
    public Boolean HasChildren { get { return this.Children != null && this.Children.Any(); } }
    /// <summary>
    /// The dimension member object that this item wraps around
    /// </summary>
    public IDimensionMetaData DimensionMember { get; private set; }
    #endregion
    #region Constructor
    public PivotObjectItem() { }

    public PivotObjectItem(long id, string name, IDimensionMetaData dimMember)
    {
      this.ID = id;
      this.Name = name;

      this.DimensionMember = dimMember;

      // setup commands
      this.SelectDeselectCommand = new RelayCommand(x => SelectDeselectChildren(), CanExecute_SelectDeselectChildren);
    }
    #endregion
    #region Methods
    /// <summary>
    /// If there is a filter that is applied to the list, it clears the filtered pivot object item list
    /// </summary>
    public void ClearFilteredChildrenList()
    {
      if (this.FilteredChildren != null)
      {
        this.FilteredChildren.Clear();
      }
    }

    public void AddFilteredChild(IPivotObjectItem item)
    {
      if (this.FilteredChildren == null)
      {
        // Created on demand, so FilteredChildren stays null for items that never matched.
        this.FilteredChildren = new List<IPivotObjectItem>();
      }
      this.FilteredChildren.Add(item);
    }

    public override string ToString()
    {
      return Name;
    }

    /// <summary>
    /// Selects or deselects the children associated with this item and the item itself
    /// </summary>
    public void SelectDeselectChildren()
    {
      // Children follow the parent's value after the toggle, so a mixed subtree becomes uniform.
      // If the preview vetoes the parent, the children still take its unchanged value.
      this.Selected = !this.Selected;
      if (this.Children != null)
      {
        // Each child is set to a fixed value rather than toggled, and the same goes all the way
        // down the subtree.
        this.Children.ForEach(x => x.SelectSelfAndChildren(Selected));
      }
    }

    /// <summary>
    /// Selects itself and all of its childrens selection states based on parameter passed in
    /// </summary>
    public void SelectSelfAndChildren(bool selected)
    {
      this.Selected = selected;
      if (this.Children != null)
      {
        this.Children.ForEach(x => x.SelectSelfAndChildren(selected));
      }
    }
    #endregion

    #region Private region
    /// <summary>
    /// Determines if the users can select or deselect the children of this item
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    private Boolean CanExecute_SelectDeselectChildren(Object obj)
    {
      // The toggle is only offered on items that have children.
      return this.HasChildren;
    }
    #endregion

    /// <summary>
    /// Disposes of the item
    /// </summary>
    public void Dispose()
    {
      if (this.Children != null)
      {
        foreach (IPivotObjectItem child in this.Children)
        {
          child.Dispose();
        }
        // This clears the shared Children list, so later Count and HasChildren report zero.
        this.Children.Clear();
      }

      if (this.FilteredChildren != null)
      {
        this.FilteredChildren.Clear();
      }
    }
  }
}
