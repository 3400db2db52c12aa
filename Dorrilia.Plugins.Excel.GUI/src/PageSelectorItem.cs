/*
 * A selectable tree node holding a member's id, name, metadata and optional child nodes. A new
 * Selected value is first offered to preview handlers, which can veto it through a ref flag. Only
 * an accepted change updates the field and raises PropertyChanged, then OnSelectionChanged.
 */
using System.Collections.Generic;
using System.Linq;
using Dorrilia.Core.WPF.UI.ViewModels;
using Dorrilia.Plugins.Data.Models;

namespace Dorrilia.Plugins.Excel.GUI
{
    /// <summary>
    /// One member in the page selector's tree; selecting it asks the selector first (OnPreviewSelectionChange).
    /// </summary>
    public class PageSelectorItem : BaseViewModel
    {
        private bool _selected;

        public event SelectionChangedEvent OnSelectionChanged;
        public event PreviewSelectionChangedEvent OnPreviewSelectionChange;

        public PageSelectorItem(long id, string name, IDimensionMetaData dimensionMember, bool selected)
        {
            ID = id;
            Name = name;
            DimensionMember = dimensionMember;
            // The initial selection is stored directly, raising no events and allowing no veto.
            _selected = selected;
        }

        public long ID { get; }
        public string Name { get; }
        public IDimensionMetaData DimensionMember { get; }
        public List<PageSelectorItem> Children { get; set; }
        /// <summary>
        /// False for both a null and an empty child list.
        /// </summary>
        public bool HasChildren => Children != null && Children.Any();

        public bool Selected
        {
            get => _selected;
            set
            {
                // Assigning the current value does nothing, so handlers see only real changes.
                if (_selected == value) return;
                bool canChange = true;
                // Every handler shares the same ref flag, so with several handlers the last one to
                // write it decides.
                OnPreviewSelectionChange?.Invoke(this, value, ref canChange);
                if (!canChange) return;
                _selected = value;
                // PropertyChanged is raised before OnSelectionChanged, which receives the new
                // value.
                RaisePropertyChangedEvent(nameof(Selected));
                OnSelectionChanged?.Invoke(this, _selected);
            }
        }

        public override string ToString() => Name;
    }
}
