/*
 * Tree node for a selectable pivot member, holding an id, a display name, the wrapped object,
 * children and filtered children. A selection change can be vetoed by OnPreviewSelectionChange;
 * otherwise it is reported through the property-change event and OnSelectionChanged.
 * SelectDeselectCommand toggles a node and cascades the new state to every descendant.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Dorrilia.UI.Classes;
using Dorrilia.UI.ViewModels;

namespace Dorrilia.Addins.Excel.Classes
{
    public class PivotObjectItem : BaseViewModel
    {
        /// <summary>
        /// Items start selected, which is why the owner's selected count starts at the member
        /// count.
        /// </summary>
        private bool _selected = true;
        public SelectionChangedEvent OnSelectionChanged;
        public PreviewSelectionChangedEvent OnPreviewSelectionChange;
        public ICommand SelectDeselectCommand { get; private set; }

        public long Id { get; private set; }
        public string Name { get; private set; }
        public int Count
        {
            get
            {
                if (Children != null)
                {
                    return Children.Count;
                }

                return 0;
            }
        }
        public bool Selected
        {
            get { return _selected; }
            set
            {
                if (_selected == value) { return; }
                bool proceed = true;
                // Handlers receive proceed by reference and can set it to false to cancel the
                // change before any state or event changes.
                OnPreviewSelectionChange?.Invoke(this, value, ref proceed);
                if (!proceed)
                {
                    return;
                }

                _selected = value;
                RaisePropertyChangedEvent("Selected");
                OnSelectionChanged?.Invoke(this, _selected);
            }
        }
        public List<PivotObjectItem> Children { get; set; }
        public List<PivotObjectItem> FilteredChildren { get; set; }
        public bool HasChildren => Children != null && Children.Any();

        public object DorriliaObject { get; private set; }

        public PivotObjectItem()
        {

        }
        public PivotObjectItem(long id, string name, object dorriliaObj)
        {
            Id = id;
            Name = name;
            DorriliaObject = dorriliaObj;
            // This is a no-op because _selected already defaults to true, so no events fire during
            // construction.
            Selected = true;
            SelectDeselectCommand = new RelayCommand(x => SelectDeselectChildren(), CanExecute_SelectDeselectChildren);
        }

        public void ClearFilteredChildrenList()
        {
            if (FilteredChildren != null)
            {
                FilteredChildren.Clear();
            }
        }

        public void AddFilteredChild(PivotObjectItem item)
        {
            if (FilteredChildren == null)
            {
                FilteredChildren = new List<PivotObjectItem>();
            }
            FilteredChildren.Add(item);
        }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Children are not null-checked here because the command only executes when HasChildren is
        /// true. Children receive this node's resulting state, which stays the old value if a
        /// preview handler vetoed the change.
        /// </summary>
        private void SelectDeselectChildren()
        {
            Selected = !Selected;
            Children.ForEach(x => x.SelectSelfAndChildren(Selected));
        }

        private void SelectSelfAndChildren(bool selected)
        {
            Selected = selected;
            Children?.ForEach(x => x.SelectSelfAndChildren(selected));
        }

        private bool CanExecute_SelectDeselectChildren(object obj)
        {
            return HasChildren;
        }
    }
}
