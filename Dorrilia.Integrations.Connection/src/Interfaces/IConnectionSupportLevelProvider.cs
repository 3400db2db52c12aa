/*
 * Asynchronously returns, for a workbook proxy, one enumerable of pairs that each join a sheet
 * proxy with a ConnectionSupportLevel.
 */
#region Using Directives

using System.Collections.Generic;
using System.Threading.Tasks;

using Dorrilia.Integrations.Connection.Enumerations;
using Dorrilia.Spreadsheet.Interfaces;

#endregion

namespace Dorrilia.Integrations.Connection.Interfaces
{
    public interface IConnectionSupportLevelProvider
    {
        Task<IEnumerable<(IWorksheetProxy sheetProxy, ConnectionSupportLevel supportLevel)>>
            GetConnectionSupportLevelsAsync(IWorkbookProxy workbookProxy);
    }
}
