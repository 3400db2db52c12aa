/*
 * Keeps the sheets of a connection group in step with a set of page members, where each page
 * member is a dictionary from dimension ID to dimension metadata and each grouped connection owns
 * one sheet. PageMembersExcept finds the page-member combinations in one set that have no match in
 * another. RenameExistingSheets restyles the group's existing sheets, records their names and
 * reports the lowest workbook index among them. AddNewPages creates a sheet and a copied
 * connection for each added page member, and UnlinkPages detaches connections from the group and
 * from their sheets. RePositionSheets moves sheets into page-member order from a starting index,
 * with hidden sheets made visible for the moves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Dorrilia.CoreLib.Maths2d;
using Dorrilia.Integrations.Connection;
using Dorrilia.Integrations.Connection.Interfaces;
using Dorrilia.Integrations.Connection.Models;
using Dorrilia.Plugins.Business.Interfaces;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Excel.GUI.Interfaces;
using Dorrilia.Plugins.GUI.Interfaces;
using Dorrilia.Spreadsheet.Enums;
using Dorrilia.Spreadsheet.Excel.Extensions;
using Dorrilia.Spreadsheet.Repository;
using Dorrilia.Spreadsheet.Sheet;

namespace Dorrilia.Plugins.Excel.GUI.Controllers
{
    public class GroupSyncController : IGroupSyncController
    {
        #region Private Fields

        /// <summary>
        /// Holds the sheet metadata for each connection, group membership and the
        /// connection-to-sheet links that the methods below read and change.
        /// </summary>
        private readonly IConnectionGroupTracker _connectionTracker;

        private readonly ISheetRepository _sheetRepository;

        private readonly ISheetTabStyleController _sheetTabStyleController;

        private readonly IConnectedWorkbooksRepository _connectedWorkbooksRepository;

        private readonly IConnectedWorksheetRepository _connectedWorksheetRepository;

        #endregion

        #region Constructors

        /// <summary>
        /// The first three dependencies throw ArgumentNullException when null; the two connected
        /// repositories are stored as given.
        /// </summary>
        public GroupSyncController(
            IConnectionGroupTracker connectionTracker,
            ISheetRepository sheetRepository,
            ISheetTabStyleController sheetTabStyleController,
            IConnectedWorkbooksRepository connectedWorkbooksRepository,
            IConnectedWorksheetRepository connectedWorksheetRepository)
        {
            _sheetRepository = sheetRepository ?? throw new ArgumentNullException(nameof(sheetRepository));
            _connectionTracker = connectionTracker ?? throw new ArgumentNullException(nameof(connectionTracker));
            _sheetTabStyleController = sheetTabStyleController ??
                                       throw new ArgumentNullException(nameof(sheetTabStyleController));
            _connectedWorkbooksRepository = connectedWorkbooksRepository;
            _connectedWorksheetRepository = connectedWorksheetRepository;
        }

        #endregion

        #region IGroupSyncController Implementation

        /// <summary>
        /// Returns each found sheet paired with its page-member position, plus the lowest workbook
        /// index among those sheets. For example, sheets found at workbook indexes 5, 3 and 7 give
        /// 3: the 5 seeds the value, the 3 lowers it and the 7 is ignored. If no sheet is found,
        /// the index returned is 0.
        /// </summary>
        public async Task<(IList<(ISheet, int)>, int)> RenameExistingSheets(
            IEnumerable<IDictionary<long, IDimensionMetaData>> syncedSelectedPageMembers,
            List<DorriliaConnection> connectionGroup, List<ISheet> existingSheets, ISheetMetadata parentMetaData)
        {
            var groupStartingIndex = 0;
            List<(ISheet, int)> connectionGroupSheets = new List<(ISheet, int)>();

            foreach (var groupConnection in connectionGroup)
            {
                _connectionTracker.TryGetSheetMetaData(groupConnection.Guid, out var sheetMetaData);

                // A connection with no sheet metadata is skipped.
                if (sheetMetaData == null)
                {
                    continue;
                }

                var connectionSheet = existingSheets.FirstOrDefault(i => i.ID == sheetMetaData.SheetId);
                if (connectionSheet == null)
                {
                    // A connection whose sheet is missing is skipped; it does not seed
                    // groupStartingIndex.
                    continue;
                }

                // This is the sheet's position among the page members, not its workbook index.
                // RePositionSheets sorts on it and UnlinkPages subtracts one from it, so both
                // treat it as 1-based.
                int sheetindex = _sheetTabStyleController.PageMembersIndex(
                    groupConnection.ActivePageMemberByDimID,
                    syncedSelectedPageMembers);

                int index = await _sheetRepository.GetSheetIndex(connectionSheet);
                // The first found sheet seeds groupStartingIndex, and later sheets can only
                // lower it.
                if (index < groupStartingIndex || connectionGroupSheets.Count == 0)
                {
                    groupStartingIndex = index;
                }

                await _sheetTabStyleController.UpdateMultiSheetTabStyle(
                    parentMetaData.SheetTabPrefix,
                    sheetindex,
                    syncedSelectedPageMembers.Count(),
                    connectionSheet,
                    parentMetaData.SheetTabColor,
                    _sheetRepository,
                    false);

                connectionGroupSheets.Add((connectionSheet, sheetindex));

                // The name is read after the tab-style update, so the saved metadata holds
                // whatever name the sheet has at that point.
                sheetMetaData.SheetName = connectionSheet.Name;
                _connectedWorksheetRepository.SaveWorksheetMetadata(sheetMetaData.SheetId, sheetMetaData);
            }

            return ((IList<(ISheet, int)>)connectionGroupSheets, groupStartingIndex);
        }

        /// <summary>
        /// For each added page member, creates a uniquely named sheet based on the module name,
        /// runs PerformWrite on a copy of the connection set to that page member, and registers the
        /// result. Only a write that returns true leads to styling, tracker registration, saved
        /// metadata and an entry in the result. A sheet whose write returns false is still created
        /// but is left out of the returned list.
        /// </summary>
        public async Task<IList<(ISheet, int)>> AddNewPages(
            IEnumerable<IDictionary<long, IDimensionMetaData>> addedPageMembers,
            IEnumerable<IDictionary<long, IDimensionMetaData>> syncedSelectedPageMembers,
            IConnectionData data, List<ISheet> sheets, ISheetMetadata parentMetaData,
            Func<ConnectionData, ImmutableVector, CancellationToken, Task<bool>> PerformWrite,
            ImmutableVector startingCell, string workbookName, CancellationToken ct)
        {
            List<(ISheet, int)> connectionGroupSheets = new List<(ISheet, int)>();
            var sheetNames = sheets.Select(x => x.Name).ToList();

            foreach (var pageMember in addedPageMembers)
            {
                var addedSheet = new Sheet(
                    ExcelHelper.GetValidSheetName(sheetNames, data.Connection.ModuleName),
                    workbookName);

                await _sheetRepository.Create(addedSheet);
                // Adding the new name here means the next GetValidSheetName call in this loop sees
                // it, so two added pages cannot get the same name.
                sheetNames.Add(addedSheet.Name);

                var addedConnection = data.Connection.CreateCopy();
                // The group ID is copied explicitly, which puts the new connection in the same
                // group as the original.
                addedConnection.GroupId = data.Connection.GroupId;
                addedConnection.ActivePageMemberByDimID = pageMember;

                var addedData = new ConnectionData(addedSheet, addedConnection, ProgressType.Refresh, _connectionTracker, null);

                if (await PerformWrite(addedData, startingCell, ct))
                {
                    int sheetPageIndex =
                        _sheetTabStyleController.PageMembersIndex(pageMember, syncedSelectedPageMembers);

                    await _sheetTabStyleController.UpdateMultiSheetTabStyle(
                        parentMetaData.SheetTabPrefix,
                        sheetPageIndex,
                        syncedSelectedPageMembers.Count(),
                        addedData.Sheet,
                        parentMetaData.SheetTabColor,
                        _sheetRepository,
                        true);

                    // The new sheet's metadata takes the prefix, colour and sheet name from the
                    // parent metadata.
                    var sheetMetaData = new SheetMetadata(
                        addedSheet.ID,
                        parentMetaData.SheetTabPrefix,
                        parentMetaData.SheetTabColor,
                        parentMetaData.SheetName);

                    // Group registration only happens when the copy has a group ID, but
                    // AddOrUpdate below always runs.
                    if (addedConnection.GroupId != null)
                    {
                        _connectionTracker.AddOrUpdateInGroup(addedConnection);
                    }

                    _connectionTracker.AddOrUpdate(sheetMetaData, addedConnection);

                    _connectedWorksheetRepository.SaveWorksheetMetadata(addedSheet.ID, sheetMetaData);
                    _connectedWorksheetRepository.SaveWorksheetConnectionData(addedSheet.ID, addedConnection);

                    connectionGroupSheets.Add((addedSheet, sheetPageIndex));
                }
            }

            return connectionGroupSheets;
        }

        /// <summary>
        /// For each unlinked page member, the connection is found by position. PageMembersIndex
        /// gives a 1-based index into currentPageMembers, and currentPageMembersIds must hold the
        /// matching IDs in the same order. For example, index 2 reads currentPageMembersIds[1]. An
        /// index of 0 would read at -1 and throw.
        /// </summary>
        public async Task<List<DorriliaConnection>> UnlinkPages(
            IEnumerable<IDictionary<long, IDimensionMetaData>> unlinkedPageMembers,
            IEnumerable<IDictionary<long, IDimensionMetaData>> currentPageMembers,
            List<Guid> currentPageMembersIds, List<ISheet> sheets,
            List<DorriliaConnection> connectionGroup)
        {
            foreach (var unlinkedPageMember in unlinkedPageMembers)
            {
                int index = _sheetTabStyleController.PageMembersIndex(unlinkedPageMember, currentPageMembers);

                var connection = _connectionTracker.GetConnection(currentPageMembersIds[index - 1]);

                var (connectionGroupMetaData, _) = _connectionTracker.GetGroupedConnectionsByConnection(connection);

                var removed = _connectionTracker.TryRemoveConnectionFromGroup(connectionGroupMetaData, connection);

                // The connection leaves the caller's list even when removal from the group failed.
                // The list is changed in place and is also what this method returns.
                connectionGroup.Remove(connection);

                // Sheet restyling, worksheet disconnection and removal from the sheet only happen
                // for a connection that really left its group.
                if (removed)
                {
                    _connectionTracker.TryGetSheetMetaData(connection.Guid, out var sheetMetaData);

                    if (sheetMetaData != null)
                    {
                        var connectionSheet = sheets.FirstOrDefault(i => i.ID == sheetMetaData.SheetId);
                        if (connectionSheet != null)
                        {
                            // A copy of the sheet list is passed, so changes made to it inside
                            // UpdateUnlinkedSheet do not reach this method's sheets list.
                            await _sheetTabStyleController.UpdateUnlinkedSheet(
                                connection, 
                                connectionSheet,
                                sheets.ToList(),
                                _sheetRepository,
                                _connectionTracker);

                            if (_connectedWorksheetRepository.TryGetConnectedWorksheet(connectionSheet.ID,
                                out var connectedWorksheet))
                            {
                                _connectedWorksheetRepository.DisconnectWorksheet(connectedWorksheet);
                            }
                        }
                    }

                    _connectionTracker.TryRemoveConnectionFromSheet(connection);
                }
            }

            return connectionGroup;
        }

        /// <summary>
        /// Does nothing for zero or one sheet. Otherwise it sorts the caller's list in place by
        /// page-member position and moves each sheet to startingIndex + position - 1. For example,
        /// with startingIndex 3, positions 1, 2 and 3 go to workbook indexes 3, 4 and 5.
        /// </summary>
        public async Task RePositionSheets(List<(ISheet, int)> connectionGroupSheets, int startingIndex)
        {
            if (connectionGroupSheets.Count > 1)
            {
                connectionGroupSheets.Sort((x, y) => x.Item2.CompareTo(y.Item2));
                // Visibility is read for every sheet before any is changed, so the original states
                // can be restored afterwards. A sheet listed twice would make Add throw.
                Dictionary<ISheet, ExcelVisibility?> visibilities = new Dictionary<ISheet, ExcelVisibility?>();

                foreach (var (sheet, _) in connectionGroupSheets)
                {
                    visibilities.Add(sheet, await _sheetRepository.GetVisibility(sheet));
                }

                // Hidden and very hidden sheets are made visible for the duration of the moves and
                // then set back to their recorded state.
                foreach (var kvp in visibilities.Where(kvp => kvp.Value == ExcelVisibility.Hidden || kvp.Value == ExcelVisibility.VeryHidden))
                {
                    await _sheetRepository.SetVisibility(kvp.Key, ExcelVisibility.Visible);
                }

                foreach ((ISheet addedSheet, int i) in connectionGroupSheets)
                {
                    await _sheetRepository.MoveSheet(addedSheet, i - 1 + startingIndex);
                }

                foreach (var kvp in visibilities.Where(kvp => kvp.Value == ExcelVisibility.Hidden || kvp.Value == ExcelVisibility.VeryHidden))
                {
                    // The filter already excludes null; this check lets Value be read without an
                    // exception.
                    if (kvp.Value != null)
                    {
                        await _sheetRepository.SetVisibility(kvp.Key, kvp.Value.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Returns, in their original order, the members of compareMembers1 that have no equal
        /// member in compareMembers2. Two members are equal when they have the same key count and
        /// every key exists in both with equal IDs. For example, {1:A, 2:B} against {1:A, 2:C} is
        /// kept. Duplicates within compareMembers1 are all kept. An empty compareMembers2 returns
        /// every member of the first set.
        /// </summary>
        public List<IDictionary<long, IDimensionMetaData>> PageMembersExcept(
            IEnumerable<IDictionary<long, IDimensionMetaData>> compareMembers1,
            IEnumerable<IDictionary<long, IDimensionMetaData>> compareMembers2)
        {
            var isDuplicate = false;
            var unlinkedPageMembers = new List<IDictionary<long, IDimensionMetaData>>();

            foreach (var sPageMembers in compareMembers1)
            {
                foreach (var cPageMembers in compareMembers2)
                {
                    if (sPageMembers.Keys.Count == cPageMembers.Keys.Count &&
                        sPageMembers.Keys.All(k => cPageMembers.ContainsKey(k) && Equals(cPageMembers[k].ID, sPageMembers[k].ID)))
                    {
                        isDuplicate = true;
                        break;
                    }
                    // Resetting on each non-match stops a match found for the previous outer
                    // member from carrying over to this one.
                    isDuplicate = false;
                }

                if (!isDuplicate)
                {
                    unlinkedPageMembers.Add(sPageMembers);
                }
            }
            return unlinkedPageMembers;
        }

        #endregion
    }
}
