#region Using Directives

using System;
using System.Threading.Tasks;

using Dorrilia.Integrations.Common.Classes;
using Dorrilia.Spreadsheet.Interfaces;

#endregion

namespace Dorrilia.Integrations.Connection.Interfaces
{
    /// <summary>
    /// Turns older saved formats into the current IConnectedWorkbook.
    /// </summary>
    public interface IConnectedWorkbookUpgrader
    {
        /// <summary>
        /// Tries to load a <see cref="IConnectedWorkbook"/> based on the passed workbookProxy upgrading as needed.
        /// </summary>
        /// <param name="workbookProxy">The workbook proxy.</param>
        /// <param name="connectedWorkbookVersion">The connected workbook version.</param>
        Task<ResultWrapper<IConnectedWorkbook>> TryUpgradeAsync(IWorkbookProxy workbookProxy, Version connectedWorkbookVersion);
    }
}
