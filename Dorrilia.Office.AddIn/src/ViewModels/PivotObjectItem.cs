/*
 * Wraps one dimension member as a node of the pivot member tree. Selected reads and writes the
 * member's IsSelected directly, and raises the property change and OnSelectionChanged only when
 * the value actually changes. SelectDeselectCommand toggles a node and pushes the new state down
 * through all its descendants. FilteredChildren is a separate list, filled by AddFilteredChild and
 * emptied by ClearFilteredChildrenList.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Dorrilia.Office.AddIn.Classes;
using Dorrilia.Office.AddIn.Interfaces;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.WPF.UI.Commands;
using Dorrilia.WPF.UI.ViewModels;

namespace Dorrilia.Office.AddIn.ViewModels
{
    /// <summary>A member in the pivot member tree; its selection is the member's IsSelected.</summary>
    public class PivotObjectItem : BaseViewModel, IPivotObjectItem
    {
        public event SelectionChangedEvent OnSelectionChanged;

        public PivotObjectItem(long id, string name, IDimensionMetaData dimensionMember)
        {
            ID = id;
            Name = name;
            DimensionMember = dimensionMember;
            // The command is enabled only for nodes that have at least one child.
            SelectDeselectCommand = new RelayCommand(x => SelectDeselectChildren(), x => Children != null && Children.Any());
        }

        public ICommand SelectDeselectCommand { get; }
        public long ID { get; }
        public string Name { get; }
        public int Count => Children?.Count ?? 0;
        public List<IPivotObjectItem> Children { get; set; }
        public List<IPivotObjectItem> FilteredChildren { get; set; }
        public IDimensionMetaData DimensionMember { get; }

        public bool Selected
        {
            get => DimensionMember.IsSelected;
            set
            {
                // Returning early means setting a whole subtree fires events only for the nodes
                // whose value really changes.
                if (DimensionMember.IsSelected == value)
                {
                    return;
                }
                DimensionMember.IsSelected = value;
                RaisePropertyChangedEvent(nameof(Selected));
                OnSelectionChanged?.Invoke(this, value);
            }
        }

        public void ClearFilteredChildrenList() => FilteredChildren?.Clear();

        public void AddFilteredChild(IPivotObjectItem item) => (FilteredChildren = FilteredChildren ?? new List<IPivotObjectItem>()).Add(item);

        public void SelectDeselectChildren()
        {
            // Toggles this node, then applies its new value to every descendant. For example, an
            // unselected parent with one selected child ends up with the parent and all children
            // selected.
            Selected = !Selected;
            Children?.ForEach(x => x.SelectSelfAndChildren(Selected));
        }

        public void SelectSelfAndChildren(bool selected)
        {
            Selected = selected;
            Children?.ForEach(x => x.SelectSelfAndChildren(selected));
        }

        public override string ToString() => Name;

        /// <summary>
        /// Disposes the descendants first, then empties both lists; the dimension members
        /// themselves are left untouched.
        /// </summary>
        public void Dispose()
        {
            Children?.ForEach(x => x.Dispose());
            Children?.Clear();
            FilteredChildren?.Clear();
        }
    }
}
