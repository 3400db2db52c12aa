/*
 * Turns a flat list of dimension members into a selectable tree for one page field and tracks the
 * one member that is selected. The four-argument constructor calls BuildChildrenList, which
 * follows parent IDs through BuildPivotObjectItem to build the tree. As it goes, it fills
 * _flatChildList with every item it builds. Each item's selection events come back into
 * pivotItem_PreviewSelectionChange and pivotItem_SelectionChanged, which end in the SelectedMember
 * setter. That setter keeps the Selected flags consistent, closes the drop-down and reports the
 * page Id and chosen member through OnPageSelectorChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Dorrilia.Core.WPF.UI.Commands;
using Dorrilia.Core.WPF.UI.ViewModels;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Excel.GUI.Modules;
using Dorrilia.Plugins.Logging.LoggingProxy.Interfaces;

namespace Dorrilia.Plugins.Excel.GUI
{
    public class PageSelector : BaseViewModel
    {
        private static readonly ILoggingProxy _log = new LoggingFactory<PageSelector>().Create();

        private int _memberCount;
        private string _selectedMemberName = string.Empty;
        private PageSelectorItem _selectedMember;
        private bool _isOpen;
        /// <summary>
        /// Holds every built item at any depth, in post-order (children before their parent), so
        /// the selection setter can update Selected flags without walking the tree. It is cleared
        /// at the start of each build.
        /// </summary>
        private List<PageSelectorItem> _flatChildList = new List<PageSelectorItem>();

        public event PageSelectorChangedEvent OnPageSelectorChanged;

        #region commands

        public ICommand ClearFilterCommand { get; private set; }
        public ICommand OpenClosePopupCommand { get; private set; }
        #endregion

        #region properties
        /// <summary>
        /// Page property ID
        /// </summary>
        public long Id { get; private set; }

        /// <summary>
        /// Page property Name
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Page field member
        /// </summary>
        public int MemberCount
        {
            get { return _memberCount; }
            private set
            {
                // Assigning an equal value raises no PropertyChanged; SelectedMemberName and
                // ShowDropDown follow the same rule.
                if (_memberCount == value) return;
                _memberCount = value;
                RaisePropertyChangedEvent(nameof(MemberCount));
            }
        }

        /// <summary>
        /// Page field member
        /// </summary>
        public List<PageSelectorItem> Children { get; private set; }

        /// <summary>
        /// SelectedMemberName property(A Selected Value will come out of QUATAVIO dll in the form of string)
        /// </summary>
        public string SelectedMemberName
        {
            get { return _selectedMemberName; }
            private set
            {
                if (_selectedMemberName == value) return;
                _selectedMemberName = value;
                RaisePropertyChangedEvent(nameof(SelectedMemberName));
            }
        }

        /// <summary>
        /// SelectedMember(A Member object will come out of the application level)
        /// </summary>
        public PageSelectorItem SelectedMember
        {
            get { return _selectedMember; }
            private set
            {
                if (_selectedMember != value)
                {
                    _selectedMember = value;
                    if (_selectedMember != null)
                    {
                        // Compares by reference, so only the new member ends up Selected and all
                        // others in the flat list are cleared. A null value skips this and leaves
                        // the flags and SelectedMemberName as they were.
                        _flatChildList.ForEach(x => x.Selected = (x == _selectedMember));
                        SelectedMemberName = _selectedMember.Name;
                    }
                    RaisePropertyChangedEvent(nameof(SelectedMember));
                }
                // This runs even when the same member is assigned again, so re-selecting still
                // closes the drop-down and raises OnPageSelectorChanged.
                ShowDropDown = false;
                // Reports the page Id with the member's DimensionMember, or null when no member is
                // selected.
                OnPageSelectorChanged?.Invoke(this, Id, _selectedMember?.DimensionMember);
            }
        }

        public bool ShowDropDown
        {
            get { return _isOpen; }
            set
            {
                if (_isOpen == value) return;
                _isOpen = value;
                RaisePropertyChangedEvent(nameof(ShowDropDown));
            }
        }

        #endregion

        public PageSelector()
        {
            OpenClosePopupCommand = new RelayCommand(x => OpenClosePopup(), CanExecute_OpenClosePopup);
        }

        /// <summary>
        /// Overloaded constructor (Cals Pages)
        /// </summary>
        public PageSelector(long dimensionId, string dimensionName, string selMemberName)
            : this()
        {
            Id = dimensionId;
            Name = dimensionName;
            // This constructor builds no Children and no flat list, so SelectedMember stays null.
            SelectedMemberName = selMemberName;
        }   
        
        
        /// <summary>
        /// Overloaded constructor (Cals Pages)
        /// </summary>
        public PageSelector(long dimensionId, string dimensionName, List<IDimensionMetaData> selectedMembers, IDimensionMetaData selectedMember)
            : this()
        {
            // With a null selected member the constructor stops here, so Id stays 0 and Name and
            // Children stay null.
            if (selectedMember == null)
            {
                _log.Error("PageSelector PageSelector: Nullreference SelectedMember");
                return;
            }
            Id = dimensionId;
            Name = dimensionName; 
            // If the member is found in the tree, this is overwritten below by the item's display
            // name, which falls back to Name when Label is empty.
            SelectedMemberName = selectedMember.Label;
            Children = BuildChildrenList(selectedMembers, selectedMember);

            if (Children == null || !Children.Any()) return;
            // Matching is by ID, not by reference, so a different object with the same ID still
            // gets selected. No handler can be attached while the constructor runs, so setting
            // SelectedMember here invokes no OnPageSelectorChanged handler.
            if (selectedMember != null && _flatChildList.FirstOrDefault(x => x.ID == selectedMember.ID) != null)
            {
                SelectedMember = _flatChildList.FirstOrDefault(x => x.ID == selectedMember.ID);
            }
        }

        private void OpenClosePopup()
        {
        }

        private Boolean CanExecute_OpenClosePopup(object obj)
        {
            return true;
        }

        /// <summary>
        /// Builds the Members list
        /// </summary>
        /// <param name="members">Source list of members</param>
        /// <param name="selMember">Selected Member</param>
        /// <returns>A list of Page Selector items</returns>
        private List<PageSelectorItem> BuildChildrenList(List<IDimensionMetaData> members, IDimensionMetaData selMember)
        {
            _flatChildList.Clear();

            // Null or empty input gives null Children rather than an empty list, and the
            // constructor checks for that.
            if (members == null || !members.Any())
            {
                MemberCount = 0;
                _log.Info("PageSelector BuildChildrenList: No members");
                return null;
            }

            // Works on a copy because building uses up the list: each placed member is removed so
            // it cannot be placed twice.
            List<IDimensionMetaData> localMembers = members.ToList();
            // Counts every input member, including those later shown as extra top-level entries.
            MemberCount = localMembers.Count;
            
            // List Of root level nodes
            List<IDimensionMetaData> rootMembers = localMembers.Where(x => !x.ParentID.HasValue).ToList();
            localMembers.RemoveAll(x => !x.ParentID.HasValue);
            List<PageSelectorItem> childList = rootMembers.Select(x => BuildPivotObjectItem(x, localMembers, _flatChildList, selMember)).ToList();

            // Members left after the roots are those whose parent was never reached. Each pass
            // moves the shallowest remaining depth to top level, and the recursion takes in their
            // descendants. Example: A (root), B (parent A), C (depth 2, parent not in list), D
            // (parent C). A takes B, then C is moved up and takes D, which gives top-level [A, C].
            while (localMembers.Any())
            {
                int depth = localMembers.Min(x => x.Depth);
                rootMembers = localMembers.Where(x => x.Depth == depth).ToList();
                localMembers.RemoveAll(x => x.Depth == depth);
                childList.AddRange(rootMembers.Select(x => BuildPivotObjectItem(x, localMembers, _flatChildList, selMember)));
            }
            return childList;
        }

        /// <summary>
        /// Builds the PivotObject Item
        /// </summary>
        /// <param name="member">Item to process</param>
        /// <param name="members">All current list of members</param>
        /// <param name="flatList">The list to fill with flat members</param>
        /// <param name="selMember">The selected member</param>
        /// <returns>The Built PivotObjectItem</returns>
        private PageSelectorItem BuildPivotObjectItem(IDimensionMetaData member, List<IDimensionMetaData> members, List<PageSelectorItem> flatList, IDimensionMetaData selMember)
        {
            // The display text is Label, or Name when Label is null or empty. The initial Selected
            // flag compares references with selMember, not IDs.
            var pivotItem = new PageSelectorItem(member.ID,
                string.IsNullOrEmpty(member.Label) ? member.Name : member.Label,
                member, 
                member == selMember);

            // Subscribing here connects every item, at any depth, to this selector's selection
            // handling.
            pivotItem.OnPreviewSelectionChange += pivotItem_PreviewSelectionChange;
            pivotItem.OnSelectionChanged += pivotItem_SelectionChanged;

            // Process ALL children for the current item
            var childItems = members.Where(x => x.ParentID == member.ID).ToList();
            // Removing the direct children before recursing keeps each member in exactly one place
            // and shortens the list that deeper calls search.
            members.RemoveAll(x => x.ParentID == member.ID);
            pivotItem.Children = childItems.Select(x =>
                                                 {
                                                     var child = BuildPivotObjectItem(x, members, flatList, selMember);
                                                     return child;
                                                 }).ToList();

            // Each item is added after its children, so the flat list ends up in post-order.
            flatList.Add(pivotItem);
            return pivotItem;
        }

        /// <summary>
        /// Selection has been changed (ensure only 1 is selected)
        /// </summary>
        /// <param name="sender">Sender control</param>
        /// <param name="newSelectionState">New State of the newly selected item</param>
        public void pivotItem_SelectionChanged(object sender, bool newSelectionState)
        {
            // Only a change to selected is acted on; deselection is ignored because the
            // SelectedMember setter clears the other flags itself. A sender that is not a
            // PageSelectorItem becomes null, which leaves the flags as they are and reports a null
            // member.
            if (newSelectionState)
            {
                SelectedMember = sender as PageSelectorItem;
            }
        }

        /// <summary>
        /// Checks for item to change (Ensure is valid state)
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="newState">Requested new state</param>
        /// <param name="canChange">Is change is okay to perform</param>
        public void pivotItem_PreviewSelectionChange(object sender, bool newState, ref bool canChange)
        {
            // Clicking on itself
            if (sender == SelectedMember)
            {
                _log.Info("PageSelector pivotItem_PreviewSelectionChange: SelectedMember already selected");
                canChange = false;
                return;
            }
            // First time
            if (SelectedMember == null)
            {
                _log.Info("PageSelector pivotItem_PreviewSelectionChange: SelectedMember = null");
                return;
            }

            // A sender that is not a PivotObjectItem also leaves canChange unchanged.
            if (!(sender is PivotObjectItem item))
            {
                _log.Info("PageSelector pivotItem_PreviewSelectionChange: item = null");
                return;
            }
            // Otherwise a change is allowed only when the IDs differ. This also blocks a different
            // item object that carries the ID already selected.
            canChange = SelectedMember.ID != item.ID;
        }
    }
}
