using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Dorrilia.Office.BusinessLibrary.Data.Models;

namespace Dorrilia.Office.ClientLibrary.Data
{
    /// <summary>
    /// A page dimension of a view with the item chosen in it.
    /// </summary>
    public class SyncDimensionViewModel : INotifyPropertyChanged
    {
        private long _selectedItemId;
        private bool _isLocked;

        public SyncDimensionViewModel(ModelDimension modelDimension) : this(modelDimension, modelDimension.DefaultItemId) { }

        public SyncDimensionViewModel(ModelDimension modelDimension, long selectedItemId)
        {
            ModelDimension = modelDimension;
            _selectedItemId = selectedItemId;
        }

        public SyncDimensionViewModel(SyncDimensionViewModel source, long selectedItemId) : this(source.ModelDimension, selectedItemId)
        {
            _isLocked = source.IsLocked;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ModelDimension ModelDimension { get; }
        /// <summary>The connection whose view the dimension was read from.</summary>
        public int ConnectionId { get; set; }
        public long Id => ModelDimension.Id;
        public string Name => ModelDimension.Name;
        public ICollection<ModelDimensionListItem> ListItems => ModelDimension.ListItems;

        public long SelectedItemId
        {
            get => _selectedItemId;
            set { _selectedItemId = value; OnPropertyChanged(nameof(SelectedItemId)); OnPropertyChanged(nameof(SelectedItemName)); }
        }

        /// <summary>The chosen item's name, empty when it is not among the list items.</summary>
        public string SelectedItemName => ListItems.FirstOrDefault(i => i.Key == SelectedItemId)?.Value ?? string.Empty;

        public bool IsLocked
        {
            get => _isLocked;
            set { _isLocked = value; OnPropertyChanged(nameof(IsLocked)); }
        }

        protected void OnPropertyChanged(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }

    /// <summary>A page dimension placed in a text template, under the id of its place.</summary>
    public class DimensionDetails : SyncDimensionViewModel
    {
        public DimensionDetails(ModelDimension modelDimension, long selectedItemId, Guid uniqueId) : base(modelDimension, selectedItemId)
        {
            UniqueId = uniqueId;
        }

        public Guid UniqueId { get; }
    }

    /// <summary>A data cell placed in a text template: its row and column entity ids and the value shown.</summary>
    public class CellDetails
    {
        public Guid Id { get; set; }
        public List<long> RowEntityLongIds { get; set; }
        public List<long> ColumnEntityLongIds { get; set; }
        public string DefaultValue { get; set; }
    }

    /// <summary>A custom field placed in a text template.</summary>
    public class CustomTextFieldMapping
    {
        public Guid InstanceId { get; set; }
        public Guid CustomFieldId { get; set; }
    }

    /// <summary>The tag of an inline element of the template preview: its id and what it refers to.</summary>
    public class InlineElementData
    {
        public InlineElementData(Guid? id) { Id = id; }

        public InlineElementData(Guid? id, Guid? reference) : this(id) { Reference = reference; }

        public Guid? Id { get; }
        public Guid? Reference { get; }
    }
}
