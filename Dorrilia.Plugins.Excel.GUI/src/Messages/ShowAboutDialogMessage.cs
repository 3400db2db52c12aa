/*
 * Asks to create the about dialog view with the given id. As a ribbon message, it reports
 * CanShowWhenCellEdit as a constant false.
 */
using System;
using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Integrations.Common.UI.Interfaces.Messages;
using Dorrilia.Plugins.Excel.GUI.Interfaces;

namespace Dorrilia.Plugins.Excel.GUI.Messages
{
    public class ShowAboutDialogMessage : ICreateViewMessage, IHasEditingCheck, IRibbonMessage
    {
        public ShowAboutDialogMessage(Guid id)
        {
            Id = id;
        }

        public Guid Id { get; }

        public bool CanShowWhenCellEdit => false;
    }
}
