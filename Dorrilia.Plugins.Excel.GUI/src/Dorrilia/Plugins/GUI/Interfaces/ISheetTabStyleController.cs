/*
 * Declares the contract for colouring sheet tabs by connection and giving them a prefixed name,
 * including numbered pages of a multi-sheet set. Callers pass the sheet repository and connection
 * trackers into each call, so the interface itself holds no shared state.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using Dorrilia.Integrations.Connection;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Spreadsheet.Repository;
using Dorrilia.Spreadsheet.Sheet;

namespace Dorrilia.Plugins.GUI.Interfaces
{
    public interface ISheetTabStyleController
    {
        /// <summary>
        /// This is the multi-page form of UpdateSingleSheetTabStyle and also takes the page
        /// position; isNewSheet is false when omitted.
        /// </summary>
        Task<bool> UpdateMultiSheetTabStyle(string validPrefix, int pageNo, int pageTotal, ISheet sheetToUpdate,
            Color uniqueConnectionColor, ISheetRepository sheetRepo, bool isNewSheet = false);

        Task<bool> UpdateSingleSheetTabStyle(string validPrefix, ISheet sheetToUpdate, Color uniqueConnectionColor,
            ISheetRepository sheetRepo);

        Task<bool> UpdateUnlinkedSheet(DorriliaConnection connection, ISheet sheet, List<ISheet> sheets, ISheetRepository sheetRepo,
            Excel.GUI.Interfaces.IConnectionGroupTracker connectionTracker);

        Color GetSheetTabColor(Guid connectionID, Excel.GUI.Interfaces.IConnectionSheetTracker connectionTracker);

        string GenerateValidPrefixName(string suggestedName, Excel.GUI.Interfaces.IConnectionSheetTracker connectionTracker);

        /// <summary>
        /// Unlike GroupStartIndex, this is synchronous and needs no repository or tracker.
        /// </summary>
        int PageMembersIndex(IDictionary<long, IDimensionMetaData> pageMember,
            IEnumerable<IDictionary<long, IDimensionMetaData>> pageMemberGroup);

        Task<int> GroupStartIndex(IEnumerable<IDictionary<long, IDimensionMetaData>> groupPageMembers,
            List<DorriliaConnection> groupConnections, List<ISheet> sheets,
            ISheetRepository sheetRepo, Excel.GUI.Interfaces.IConnectionGroupTracker connectionTracker);

        /// <summary>
        /// Every existing sheet name is passed in so the generated name can be checked against
        /// them.
        /// </summary>
        string GenerateMultiSheetTabName(string validName, int pageNo, int pageTotal, string sheetName,
            IEnumerable<string> allSheetNames);
    }
}
