using System.Collections.Generic;
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Integrations.Connection.Interfaces;

namespace Dorrilia.Plugins.Business.Interfaces
{
    /// <summary>
    /// An abstract class for the storage of Dorrilia connection details. 
    /// </summary>
    public interface IConnectedWorkbooksRepository
    {
        /// <summary>
        /// Attempts to retrieve the Dorrilia connection for a workbook and return success
        /// </summary>
        /// <param name="workbookName"></param>
        /// <param name="connectedWorkbook">The connections retrieved</param>
        /// <returns>True if successful false if not</returns>
        bool TryGetConnectedWorkbook(string workbookName, out IConnectedWorkbook connectedWorkbook);

        /// <summary>
        /// Saves the default settings for a workbook.
        /// </summary>
        /// <param name="connectedWorkbook">The workbook</param>
        /// <param name="workbookSettings">The settings to be saved.</param>
        void SaveWorkbookSettings(IConnectedWorkbook connectedWorkbook, IWorkbookSettings workbookSettings);

        /// <summary>
        /// Saves the defined list of grouping settings for a workbook.
        /// </summary>
        /// <param name="connectedWorkbook">The workbook</param>
        /// <param name="multiSheetGrouping">The settings to be saved.</param>
        void SaveWorkbookGroupedConnections(IConnectedWorkbook connectedWorkbook, IEnumerable<IMultiSheetGrouping> multiSheetGrouping);
   }
}
