/*
 * Event data carrying a collection of entity ids. The get-only property keeps the collection
 * reference fixed, but the collection's contents can still be changed.
 */
using System;
using System.Collections.ObjectModel;

namespace Dorrilia.Office.AddIn.UI.WPF.Events
{
    public class PreviewDataGridUpdatedEventArgs : EventArgs
    {
        public PreviewDataGridUpdatedEventArgs(Collection<long> hiddenEntities)
        {
            HiddenEntities = hiddenEntities;
        }

        public Collection<long> HiddenEntities
        {
            get;
        }
    }
}
