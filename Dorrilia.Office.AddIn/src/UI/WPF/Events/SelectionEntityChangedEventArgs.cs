/*
 * Event data pairing an entity id with its new selection state. SelectionEntity raises it each
 * time its IsSelected setter runs.
 */
using System;

namespace Dorrilia.Office.AddIn.UI.WPF.Events
{
    public class SelectionEntityChangedEventArgs : EventArgs 
    {
        public SelectionEntityChangedEventArgs(long id, bool isSelected)
        {
            Id = id;
            IsSelected = isSelected;
        }

        public long Id
        {
            get; 
        }
        
        public bool IsSelected
        {
            get;
        }
    }
}
