/*
 * Asks to show the changes view for the window id held by the base class.
 */
using System;
using Dorrilia.Plugins.Excel.GUI.Messages.BaseClasses;

namespace Dorrilia.Plugins.Excel.GUI.Messages
{
    public class ShowChangesViewMessage : ChangesViewMessageBase
    {
        public ShowChangesViewMessage(Guid windowId) : base(windowId)
        {
        }
    }
}
