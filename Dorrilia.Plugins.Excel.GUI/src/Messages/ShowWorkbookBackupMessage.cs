/*
 * Asks to create the workbook backup view with the given id, carrying the workbook proxy and three
 * message texts.
 */
using System;
using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Integrations.Common.UI.Interfaces.Messages;
using Dorrilia.Spreadsheet.Interfaces;

namespace Dorrilia.Plugins.Excel.GUI.Messages
{
    public class ShowWorkbookBackupMessage : ICreateViewMessage
    {
        public ShowWorkbookBackupMessage(Guid id, IWorkbookProxy workbookProxy, string dialogMessage, string continueMessage,
            string backupFailedMessage)
        {
            Id = id;
            // All three texts are strings taken in the order dialog, continue, backup failed, so
            // swapped arguments still compile.
            DialogMessage = dialogMessage;
            ContinueMessage = continueMessage;
            BackupFailedMessage = backupFailedMessage;
            WorkbookProxy = workbookProxy;
        }

        public Guid Id { get; }

        public IWorkbookProxy WorkbookProxy { get; }

        public string DialogMessage { get; }

        public string ContinueMessage { get; }

        public string BackupFailedMessage { get; }
    }
}
