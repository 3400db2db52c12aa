/*
 * Contract for keeping a group of connected sheets in step with a set of page-member selections,
 * each selection being a dictionary from a long dimension id to member metadata. Its methods
 * rename existing sheets, add sheets for new selections, unlink sheets, move sheets to positions
 * and compute the difference between two selection lists. All of them except PageMembersExcept are
 * asynchronous.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Dorrilia.Integrations.Connection;
using Dorrilia.Integrations.Connection.Interfaces;
using Dorrilia.Plugins.Business;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Data.Repositories;
using Dorrilia.Plugins.Excel.GUI.Classes;
using Dorrilia.Plugins.Excel.GUI.ViewModels;
using Dorrilia.CoreLib.Maths2d;
using Dorrilia.Plugins.Excel.GUI.Interfaces;
using Dorrilia.Spreadsheet.Sheet;
using DynamicData;
using ReactiveUI;

namespace Dorrilia.Plugins.Excel.GUI.Controllers 
{ 
    /// <summary>
    /// Use to manipulate changes made by the synchronization of multiple sheets
    /// </summary>
    public interface IGroupSyncController
    {
        /// <summary>
        /// The (sheet, position) pairs it returns have the same element type that RePositionSheets
        /// takes, and maxIndex is returned beside them.
        /// </summary>
        Task<(IList<(ISheet sheet, int position)> sheetsByPosition, int maxIndex)> RenameExistingSheets(IEnumerable<IDictionary<long, IDimensionMetaData>> syncedSelectedPageMembers, List<DorriliaConnection> connectionGroup, List<ISheet> existingSheets, ISheetMetadata parentMetaData);
        /// <summary>
        /// Writing each new page is left to the caller's PerformWrite, which receives connection
        /// data, a starting cell and a cancellation token and answers with a bool.
        /// </summary>
        Task<IList<(ISheet sheet, int position)>> AddNewPages(
            IEnumerable<IDictionary<long, IDimensionMetaData>> addedPageMembers,
            IEnumerable<IDictionary<long, IDimensionMetaData>> syncedSelectedPageMembers,
            IConnectionData data,
            List<ISheet> sheets,
            ISheetMetadata parentMetaData,
            Func<ConnectionData, ImmutableVector, CancellationToken, Task<bool>> PerformWrite,
            ImmutableVector startingCell,
            string workbookName,
            CancellationToken ct);
        Task<List<DorriliaConnection>> UnlinkPages(IEnumerable<IDictionary<long, IDimensionMetaData>> unlinkedPageMembers, IEnumerable<IDictionary<long, IDimensionMetaData>> currentPageMembers, List<Guid> currentPageMembersIds, List<ISheet> sheets, List<DorriliaConnection> connectionGroup);
        Task RePositionSheets(List<(ISheet sheet, int position)> connectionGroupSheets, int startingIndex);
        /// <summary>
        /// Returns the same dictionary shape as the member sequences the other methods take, so a
        /// result can be passed on as addedPageMembers or unlinkedPageMembers.
        /// </summary>
        List<IDictionary<long, IDimensionMetaData>> PageMembersExcept(IEnumerable<IDictionary<long, IDimensionMetaData>> compareMembers1, IEnumerable<IDictionary<long, IDimensionMetaData>> compareMembers2);
    }  
}
