/*
 * View model for one dimension and its selected page, shown as a clickable item. Construction
 * copies ids and names from a SyncDimensionViewModel. Each command click increments the selection
 * count and then raises OnSelectableDimensionSelected with this item, so listeners see the new
 * count.
 */
using Dorrilia.Office.ClientLibrary.Data;
using Dorrilia.WPF.UI.Commands;
using System;

namespace Dorrilia.Office.AddIn.UI.WPF.ViewModels.AddComponent
{
    public class SelectableDimensionViewModel : ViewModelBase
    {
        int _timeSelected = 0;
        public long DimensionId { get; set; }
        public string DimensionName { get; set; }
        public long PageId { get; set; }
        public string PageName { get; set; }
        /// <summary>
        /// Also raises IsSelected, because that value is derived from this count and its bindings
        /// would not refresh otherwise.
        /// </summary>
        public int TimesSelected { get => _timeSelected; set
            {
                this._timeSelected = value;
                this.OnPropertyChanged(nameof(this.TimesSelected));
                this.OnPropertyChanged(nameof(this.IsSelected));
            }
        }
        /// <summary>
        /// True once the item has been clicked at least once: 0 gives false, and 1 or more gives
        /// true.
        /// </summary>
        public bool IsSelected { get => TimesSelected > 0; }
        public RelayCommand SelectableDimensionClickedCommand { get; set; }

        public event Action<SelectableDimensionViewModel> OnSelectableDimensionSelected;

        private SelectableDimensionViewModel()
        {
            this.SelectableDimensionClickedCommand = new RelayCommand(qq => this.ExecuteSelectableDimension());
        }
        public SelectableDimensionViewModel(SyncDimensionViewModel selectedDimension)
            :this()
        {
            this.DimensionId = selectedDimension.Id;
            this.DimensionName = selectedDimension.Name;
            this.PageId = selectedDimension.SelectedItemId;
            this.PageName = selectedDimension.SelectedItemName;
        }

        public void ExecuteSelectableDimension()
        {
            this.TimesSelected++;
            this.OnSelectableDimensionSelected?.Invoke(this);
        }
    }
}
