/*
 * Event data carrying a remapping flag. Unlike most event args here, the property has a public
 * setter, so a handler can change it.
 */
using System;

namespace Dorrilia.Office.AddIn.UI.WPF.Events
{
    public class ViewTaggedForRemappingEventArgs : EventArgs
    {
        public ViewTaggedForRemappingEventArgs(bool taggedForRemapping)
        {
            TaggedForRemapping = taggedForRemapping;
        }
        
        public bool TaggedForRemapping
        {
            get;
            set;
        }
    }
}
