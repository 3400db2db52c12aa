/*
 * Holds a labelled tree combo box and marks the tree item whose Label equals the given text as
 * selected and expanded.
 */
namespace Dorrilia.Addins.Excel.Components.Model {
    public class ReduxTreeComboBoxViewModel {
        public string ListLabel { get; set; }
        public ReduxTreeItem RootTreeMembers { get; set; }
        public string SelectedMember { get; set; }
        public ReduxTreeComboBoxViewModel(string label, ReduxTreeItem rootTreeMembers, string selectedMember = null) {
            ListLabel = label;
            RootTreeMembers = rootTreeMembers;
            SelectedMember = selectedMember;

            SelectMember(RootTreeMembers, SelectedMember);
        }
        
        /// <summary>
        /// Depth-first, pre-order search that stops at the first node whose Label equals
        /// selectedValue. Only that node is selected and expanded; its ancestors are left
        /// unchanged. True propagates up to end the search early. A null selectedValue matches a
        /// node with a null Label.
        /// </summary>
        public bool SelectMember(ReduxTreeItem reduxItem, string selectedValue) {
            if (reduxItem.Label == selectedValue) {
                reduxItem.IsSelected = true;
                reduxItem.IsExpanded = true;

                return true;
            }

            foreach (ReduxTreeItem child in reduxItem.Children) {
                if (SelectMember(child, selectedValue))
                    return true;
            }

            return false;
        }

    }
}
