/*
 * Builds the state for a member selection panel: a label, a member tree, and flags for selection,
 * filtering, expansion and paging. Before the tree is stored, the constructor marks nodes as
 * selected. It marks either every node or those whose numeric Id is among the given dimension
 * members' Ids. Filtered is always the inverse of allSelected.
 */
using System.Collections.Generic;
using System.Linq;
using Quatavio.Service.Client.BModel;

namespace Dorrilia.Addins.Excel.Components.Model {
    public class MemberPanelViewModel {
        public string ListLabel { get; set; }
        public ReduxTreeItem RootTreeMembers { get; set; }
        public bool AllSelected { get; set; }
        public bool Filtered { get; set; }
        public bool PanelExpanded { get; set; }
        public bool InPages { get; set; }
        public string SelectedCount { get; set; }
        public MemberPanelViewModel(string label, ReduxTreeItem rootTreeMembers, bool panelExpanded = false, List<DimensionMember> selectedMembers = null, bool allSelected = false, string selectedCount = "(0)", bool inPages = false) {
            ListLabel = label;
            // Null when no members are passed, in which case nodes are selected only if
            // allSelected is true.
            var selectedMemberIds = selectedMembers?.Select(m => m.Id).ToList();
            SelectMember(rootTreeMembers, allSelected, selectedMemberIds);
            RootTreeMembers = rootTreeMembers;
            AllSelected = allSelected;
            InPages = inPages;
            Filtered = !allSelected;
            PanelExpanded = panelExpanded;
            SelectedCount = selectedCount;
        }

        /// <summary>
        /// Post-order walk that only ever sets flags to true and never clears them. A null node
        /// ends that branch.
        /// </summary>
        public void SelectMember(ReduxTreeItem node, bool allSelected, List<long> selectedMemberIds) {
            if (node == null)
                return;
            foreach (var child in node.Children)
                SelectMember(child, allSelected, selectedMemberIds);
            // When selectedMemberIds is given, each non-blank Id must be numeric text, or
            // long.Parse throws. For example, a leaf with Id "42" and ids [42] selects the leaf
            // and selects and expands its parent. The grandparent changes only if it matches
            // itself.
            if (allSelected || (selectedMemberIds != null && !string.IsNullOrWhiteSpace(node.Id) && selectedMemberIds.Contains(long.Parse(node.Id)))) {
                node.IsSelected = true;
                if (node.Parent != null) {
                    node.Parent.IsSelected = true;
                    node.Parent.IsExpanded = true;
                }
            }
        }
    }
}
