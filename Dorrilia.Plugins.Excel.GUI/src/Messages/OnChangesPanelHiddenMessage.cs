/*
 * Announces that the changes panel of the window with the carried id was hidden.
 */
using System;
using Dorrilia.Plugins.Excel.GUI.Messages.BaseClasses;

namespace Dorrilia.Plugins.Excel.GUI.Messages
{
    public class OnChangesPanelHiddenMessage : ChangesViewMessageBase
    {
        public OnChangesPanelHiddenMessage(Guid windowId) : base(windowId)
        {
        }
    }
}
