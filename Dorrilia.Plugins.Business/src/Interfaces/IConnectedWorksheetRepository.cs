using System;
using Dorrilia.Integrations.Connection.Interfaces;
using Dorrilia.Spreadsheet.Cell;

namespace Dorrilia.Plugins.Business.Interfaces
{
    /// <summary>
    /// An abstract class for the storage of Dorrilia connection details. 
    /// </summary>
    public interface IConnectedWorksheetRepository
    {
        /// <summary>
        /// Attempts to retrieve the Dorrilia connection for a specified ID and return success
        /// </summary>
        /// <param name="id">The id of the sheet</param>
        /// <param name="connectedWorksheet">The sheet connection if found</param>
        /// <returns>True if successful false if not</returns>
        bool TryGetConnectedWorksheet(long id, out IConnectedWorksheet connectedWorksheet);

        /// <summary>
        /// Saves the data in the passed Dorrilia connection to the spreadsheet hidden
        /// </summary>
        /// <param name="worksheetId">The id of the worksheet to save the data to</param>
        /// <param name="connectionData">The hidden data.</param>
        void SaveWorksheetConnectionData(long worksheetId, IConnection connectionData);

        /// <summary>
        /// Saves the meta data object, serialised, in the hidden worksheet cells of the workbook
        /// </summary>
        /// <param name="worksheetId">The id of the worksheet to save the data to</param>
        /// <param name="sheetMetadata">The sheet metadata to be set</param>
        void SaveWorksheetMetadata(long worksheetId, ISheetMetadata sheetMetadata);

        /// <summary>
        /// Saves the data in the passed Dorrilia lard to the spreadsheet hidden
        /// </summary>
        /// <param name="worksheetId">The id of the worksheet to save the data to</param>
        /// <param name="connectionId">The id of the connection to save to</param>
        /// <param name="connectionData">The hidden data.</param>
        void SaveWorksheetConnectionLardData(long worksheetId, Guid connectionId, IWritableValues<(byte dataType, object value)> connectionData);

        /// <summary>
        /// Removes the Dorrilia connection for a specified worksheet id.
        /// </summary>
        /// <param name="connectedWorksheet">The worksheet to disconnect</param>
        void DisconnectWorksheet(IConnectedWorksheet connectedWorksheet);
    }
}
