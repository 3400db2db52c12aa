using Dorrilia.Office.ClientLibrary.Data;

namespace Dorrilia.Office.AddIn.UI.WPF.ViewModels.Refresh
{
    /// <summary>
    /// The page one component uses for a refresh dimension. IsApplicable: the component's view has
    /// this dimension on its page axis; a locked page is not changed by the global choice.
    /// </summary>
    public class ComponentDimensionViewModel : ViewModelBase
    {
        private long _selectedItemId;
        private bool _isLocked;

        public ComponentDimensionViewModel(DimensionViewModel modelDimension, long selectedItemId, bool isLocked, bool isApplicable)
        {
            ModelDimension = modelDimension;
            _selectedItemId = selectedItemId;
            _isLocked = isLocked;
            IsApplicable = isApplicable;
        }

        public DimensionViewModel ModelDimension { get; }

        public bool IsApplicable { get; }

        public long SelectedItemId
        {
            get => _selectedItemId;
            set
            {
                _selectedItemId = value;
                OnPropertyChanged(nameof(SelectedItemId));
            }
        }

        public bool IsLocked
        {
            get => _isLocked;
            set
            {
                _isLocked = value;
                OnPropertyChanged(nameof(IsLocked));
            }
        }

        /// <summary>
        /// The dimension with this component's page, as the refresh reads it.
        /// </summary>
        public SyncDimensionViewModel Convert()
        {
            return new SyncDimensionViewModel(ModelDimension.Convert(), SelectedItemId) { IsLocked = IsLocked };
        }
    }
}
