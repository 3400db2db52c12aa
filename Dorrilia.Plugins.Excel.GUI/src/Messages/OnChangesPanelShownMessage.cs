/*
 * Announces that the changes panel of the window with the carried id was shown.
 */
using System;
using Dorrilia.Plugins.Excel.GUI.Messages.BaseClasses;

namespace Dorrilia.Plugins.Excel.GUI.Messages
{
    public class OnChangesPanelShownMessage : ChangesViewMessageBase
    {
        public OnChangesPanelShownMessage(Guid windowId) : base(windowId)
        {
        }
    }
}
