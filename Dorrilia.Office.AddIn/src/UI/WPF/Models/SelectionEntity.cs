/*
 * View model for one selectable entry with a display name and an id. Setting IsSelected raises
 * SelectionEntityUpdated with the id and the new value, then PropertyChanged.
 */
using System.Windows.Controls;
using Dorrilia.Office.AddIn.BL;
using Dorrilia.Office.AddIn.UI.WPF.Events;
using Dorrilia.Office.AddIn.UI.WPF.Helpers;
using Dorrilia.Office.Api.Common;
using Dorrilia.Office.Resources;
using Dorrilia.WPF.UI.ViewModels;

namespace Dorrilia.Office.AddIn.UI.WPF.Models
{
    public class SelectionEntity : BaseViewModel
    {
        public SelectionEntity(string displayName, long entityId, bool isSelected)
        {
            DisplayName = displayName;
            EntityId = entityId;
            IsSelected = isSelected;
        }

        public string DisplayName
        {
            get;
            set;
        }

        public long EntityId
        {
            get;
            set;
        }

        private bool isSelected;

        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            // Both events fire on every assignment, even when the value is unchanged. The
            // constructor's assignment also fires them, before any handler can be attached.
            set
            {
                isSelected = value;
                OnSelectionEntityUpdated(EntityId, isSelected);
                RaisePropertyChangedEvent(nameof(IsSelected));
            }
        }

        public event SelectionEntityChangedEventHandler SelectionEntityUpdated;

        protected virtual void OnSelectionEntityUpdated(long id, bool newValue)
        {
            SelectionEntityUpdated?.Invoke(this, new SelectionEntityChangedEventArgs(id, newValue));
        }

        /// <summary>
        /// Lets the entry show its name in controls that display an item's ToString. It returns
        /// null if DisplayName is null.
        /// </summary>
        public override string ToString()
        {
            return DisplayName;
        }
    }
}
