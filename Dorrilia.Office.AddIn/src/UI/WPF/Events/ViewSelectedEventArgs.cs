/*
 * Event data carrying one view, set only through the constructor. A null view is accepted without
 * a check.
 */
using System;
using Dorrilia.Office.Api.Common;

namespace Dorrilia.Office.AddIn.UI.WPF.Events
{
    public class ViewSelectedEventArgs : EventArgs
    {
        public ViewSelectedEventArgs(View selectedView)
        {
            SelectedView = selectedView;
        }

        public View SelectedView
        {
            get;
        }
    }
}
