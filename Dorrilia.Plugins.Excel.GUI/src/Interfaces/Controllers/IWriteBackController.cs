/*
 * Sends cell value changes for the given connection ids and refreshes them asynchronously,
 * reporting the outcome as a bool.
 */
using Dorrilia.Spreadsheet.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Dorrilia.Plugins.Excel.GUI.Interfaces.Controllers
{
    public interface IWriteBackController
    {
        Task<bool> SendAndRefreshAsync(IEnumerable<Guid> connectionIds, IEnumerable<CellValueChange> changes);
    }
}
