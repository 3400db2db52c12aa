/*
 * Asks to create the workbook upgrade view under the given id, carrying the proxy of the workbook
 * concerned. Both values are fixed at construction.
 */
using System;
using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Integrations.Common.UI.Interfaces.Messages;
using Dorrilia.Spreadsheet.Interfaces;

namespace Dorrilia.Plugins.Excel.GUI.Messages
{
    public class ShowWorkbookUpgradeMessage : ICreateViewMessage
    {
        public ShowWorkbookUpgradeMessage(Guid id, IWorkbookProxy workbookProxy)
        {
            Id = id;
            WorkbookProxy = workbookProxy;
        }

        public Guid Id { get; }
        public IWorkbookProxy WorkbookProxy { get; }
    }
}
