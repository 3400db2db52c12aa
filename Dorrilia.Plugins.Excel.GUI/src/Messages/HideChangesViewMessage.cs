/*
 * Asks to hide the changes view for the window id held by the base class.
 */
using System;
using Dorrilia.Plugins.Excel.GUI.Messages.BaseClasses;

namespace Dorrilia.Plugins.Excel.GUI.Messages
{
    public class HideChangesViewMessage : ChangesViewMessageBase
    {
        public HideChangesViewMessage(Guid windowId) : base(windowId)
        { }
    }
}
