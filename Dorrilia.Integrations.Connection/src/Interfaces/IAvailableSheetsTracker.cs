#region Using Directives

using System.Collections.Generic;

#endregion

namespace Dorrilia.Integrations.Connection.Interfaces
{
    /// <summary>
    /// Provides a set of methods to track available workbook sheets.
    /// The term available concerns workbook sheets that are in the workbook and worksheet proxy provider at the time of the Dorrilia ribbon initialization.
    /// Newly added sheets to the workbook (after Dorrilia ribbon initialization) will not be tracked.
    /// This prevents the connection handling eagerly loading newly added sheets before the customer maps them to model meta data.
    /// </summary>
    public interface IAvailableSheetsTracker
    {
        /// <summary>
        /// Returns the available sheet Ids.
        /// Available sheet Ids are determined on intialization of the Dorrilia ribbon.
        /// Use if you need to know the known (available) sheet Ids.
        /// </summary>
        /// <returns>Returns the available sheet Ids.</returns>
        HashSet<long> GetAvailableSheets();

        /// <summary>
        /// Adds the specified worksheet proxy identifier to the internal available sheets list.
        /// </summary>
        /// <param name="sheetId">The worksheet proxy identifier.</param>
        /// <returns>
        /// Returns a <see cref="bool"/> value indicating whether the 
        /// worksheet proxy identifier has been sucessfully added to the internal available sheets list.
        /// </returns>
        bool TryAddAvailableSheetId(long sheetId);

        /// <summary>
        /// Sets the available sheet Ids to the specified sheetIds.
        /// </summary>
        /// <param name="sheetIds">Sets the available sheet Ids to the specified sheetIds.</param>
        void SetAvailableSheetIds(IEnumerable<long> sheetIds);

        /// <summary>
        /// Clears the available sheets list with previously set internal values.
        /// </summary>
        void ClearAvailableSheetTracker();
    }
}
