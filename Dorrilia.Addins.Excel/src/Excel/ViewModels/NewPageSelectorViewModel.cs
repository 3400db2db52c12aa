/*
 * View model for a task pane's page selectors. It builds one PageSelector per page dimension of a
 * PageSelectorViewModel, using that dimension's selectable members and current page. It passes
 * each selector's change event on to its own listeners and marks NeedsRefresh. RefreshCommand
 * raises OnUserRequestedRefresh. If the constructor returns early, there are no selectors and
 * RefreshCommand stays null.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Quatavio.Service.Client.BModel;
using System.Linq;
using System.Windows.Input;
using Dorrilia.Addins.Excel.Classes;
using Dorrilia.Addins.Excel.TaskPane.PageSelectors;
using Dorrilia.UI.Classes;

namespace Dorrilia.Addins.Excel.ViewModels
{
    public class NewPageSelectorViewModel : global::Dorrilia.UI.ViewModels.BaseViewModel
    {
        public event PageSelectorChangedEvent OnPageSelectorChanged;

        public event UserRequestedRefreshEvent OnUserRequestedRefresh;

        public ICommand RefreshCommand { get; private set; }

        public string Breadcrumb
        {
            get { return _breadcrumb; }
            set
            {
                // The equality guard means bound views are notified only when the value really
                // changes.
                if (_breadcrumb == value) return;
                _breadcrumb = value;
                RaisePropertyChangedEvent("Breadcrumb");
            }
        }

        private bool _needsRefresh;
        public bool NeedsRefresh
        {
            get { return _needsRefresh; }
            set
            {
                if (_needsRefresh == value) return;
                _needsRefresh = value;
                RaisePropertyChangedEvent("NeedsRefresh");
            }
        }

        /// <summary>
        /// Starts as an empty collection, so the constructor can call Clear and Add without a null
        /// check.
        /// </summary>
        private ObservableCollection<PageSelector> _pagePivotObjs = new ObservableCollection<PageSelector>();
        public ObservableCollection<PageSelector> PagePivotObjects
        {
            get { return _pagePivotObjs; }
            set
            {
                if (_pagePivotObjs == value) return;
                _pagePivotObjs = value;
                RaisePropertyChangedEvent("PagePivotObjects");
            }
        }

        /// <summary>
        /// Breadcrumb stays empty when the constructor returns before building it.
        /// </summary>
        private string _breadcrumb = string.Empty;
        public NewPageSelectorViewModel(PageSelectorViewModel model)
        {
            // With no model, workspace or model name, nothing is set: Breadcrumb stays empty, no
            // selectors are built and RefreshCommand stays null.
            if (model == null || string.IsNullOrEmpty(model.Workspace) || string.IsNullOrEmpty(model.Model))
            {
                return;
            }
            // For example, "Sales", "Plan" and "Q1" give "Sales / Plan / Q1". A null Module gives
            // "Sales / Plan / ".
            Breadcrumb = model.Workspace + " / " + model.Model + " / " + model.Module;
            IDictionary<long, List<DimensionMember>> selectedMembersByDimensionId = model.SelectedMembersByDimensionId;
            // With no selectable members, the constructor returns after setting Breadcrumb,
            // leaving NeedsRefresh false and RefreshCommand null.
            if (selectedMembersByDimensionId == null || !selectedMembersByDimensionId.Any())
            {
                return;
            }
            List<Dimension> pageDimensions = model.PageDimensions;
            PagePivotObjects.Clear();
            foreach (var currentDimension in pageDimensions)
            {
                // A dimension with no entry in the dictionary gets a null member list.
                List<DimensionMember> selectableMembers = selectedMembersByDimensionId.Any() && selectedMembersByDimensionId.ContainsKey(currentDimension.Id) ? selectedMembersByDimensionId[currentDimension.Id] : null;
                // SelectedPagesByDimensionId and PageDimensions must be non-null here, or this
                // loop throws.
                DimensionMember currentSelectedMember = model.SelectedPagesByDimensionId.ContainsKey(currentDimension.Id) ? model.SelectedPagesByDimensionId[currentDimension.Id] : null;
                PageSelector pageSelector = new PageSelector(currentDimension, selectableMembers, currentSelectedMember);
                pageSelector.OnPageSelectorChanged += PageSelector_OnPageSelectorChanged; 


                PagePivotObjects.Add(pageSelector);
            }
            // Set after the selectors are built, so the warning state matches the model.
            NeedsRefresh = model.ShowSynchronizeWarning;
            // CanExecute_Refresh always returns true, so the command is always enabled.
            RefreshCommand = new RelayCommand(x => Refresh(), CanExecute_Refresh);
        }

        private void Refresh()
        {
            OnUserRequestedRefresh?.Invoke(this);
        }

        private bool CanExecute_Refresh(object obj)
        {
            return true;
        }

        /// <summary>
        /// Passes on the PageSelector as sender, not this view model. NeedsRefresh then stays true,
        /// because nothing in this class clears it.
        /// </summary>
        private void PageSelector_OnPageSelectorChanged(object sender, DimensionMember member)
        {
            OnPageSelectorChanged?.Invoke(sender, member);
            NeedsRefresh = true;
        }

        public string Workspace { get; private set; }
        public string Model { get; private set; }
        public string Module { get; private set; }
        public string Name { get; private set; }
    }
}
