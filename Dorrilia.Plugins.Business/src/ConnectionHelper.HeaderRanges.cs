/*
 * Keeps a report's row and column header ranges in step with a connection's dimension members.
 * ReadMutableRangeFromExcel loads a named header range into reference cells, resolving each cell
 * against a map of member metadata. GetExcelMetaData builds such maps from the selected members
 * plus placeholder entries taken from the change report. The two UpdateRangesFromConnection
 * variants turn member lists and change reports into sheet edits, returned as deferred
 * Action<ISheet> steps, so the sheet is not touched until the caller enumerates and runs them. In
 * the cartesian variant, when any pivotable has no members, each pivotable's list is swapped for a
 * placeholder header with a negative ID taken from a counter shared by rows and columns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dorrilia.CoreLib;
using Dorrilia.CoreLib.Collections.Generic2d;
using Dorrilia.CoreLib.Hashing;
using Dorrilia.CoreLib.Maths2d;
using Dorrilia.Integrations.Connection;
using Dorrilia.Plugins.Business.Exceptions;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Spreadsheet.Range;
using Dorrilia.Spreadsheet.Repository;
using Dorrilia.Spreadsheet.Sheet;
using DimensionMember = Dorrilia.Plugins.Data.Models.DimensionMember;

namespace Dorrilia.Plugins.Business
{
    public static partial class ConnectionHelper
    {
        /// <summary>
        /// Builds an ID-to-metadata map from every selected row and column member, then adds a
        /// RemovedMetaData entry for each added or unavailable member the change report names, so
        /// cells holding those IDs can still be resolved.
        /// </summary>
        private static IDictionary<long, IDimensionMetaData> GetExcelMetaData(
            IEnumerable<IEnumerable<IDimensionMetaData>> selectedRows, IEnumerable<IEnumerable<IDimensionMetaData>> selectedCols, List<ConnectionChange> changeReport)
        {
            // ToDictionary throws if the same ID appears twice across rows and columns.
            var idMetaDataMap = selectedRows.SelectMany(d => d).Concat(selectedCols.SelectMany(d => d)).ToDictionary(d => d.ID, d => d);
            // The Change comparison is exact equality rather than a flag test, so a change that
            // combines MemberAdded with other flags is not picked up here. Entries that are
            // already present keep the selected metadata.
            foreach (var item in changeReport
                .Where(x => x.Change == ChangeType.MemberAdded || x.Change == ChangeType.MemberUnavailable)
                .Select(x => new RemovedMetaData(x.MemberID)))
                if (!idMetaDataMap.ContainsKey(item.ID))
                    idMetaDataMap.Add(item.ID, item);
            return idMetaDataMap;
        }

        /// <summary>
        /// Same as the overload above, but starting from maps that are already keyed by ID; a key
        /// present in both rows and columns makes ToDictionary throw.
        /// </summary>
        private static IDictionary<long, IDimensionMetaData> GetExcelMetaData(
            IDictionary<long, IDimensionMetaData> selectedRows, IDictionary<long, IDimensionMetaData> selectedCols, List<ConnectionChange> changeReport)
        {
            var idMetaDataMap =
                selectedRows.Concat(selectedCols).ToDictionary(k => k.Key, v => v.Value);
            foreach (var item in changeReport
                .Where(x => x.Change == ChangeType.MemberAdded || x.Change == ChangeType.MemberUnavailable)
                .Select(x => new RemovedMetaData(x.MemberID)))
                if (!idMetaDataMap.ContainsKey(item.ID))
                    idMetaDataMap.Add(item.ID, item);
            return idMetaDataMap;
        }

        /// <summary>
        /// Reads the named range's shape for this sheet and fills it with reference cells, using
        /// validDimensionIDs to turn stored values into cells.
        /// </summary>
        public static async Task<NamedMutableShapeRange> ReadMutableRangeFromExcel(ISheet sheet,
            ICellRepository cellRepo, INamedRangeRepository rangeRepo, CellFactory cellFactory, string rangeName,
            IDictionary<long, IDimensionMetaData> validDimensionIDs)
        {
            // The parser is registered only for the lifetime of this using block, so the range has
            // to be populated inside it.
            using (cellFactory.RegisterParser<Cell.DorriliaReferenceCell>((ISheet s, object v, string _, bool? __,
                out Cell.DorriliaReferenceCell cell) =>
            {
                // Values that are not metadata objects are left to DorriliaReferenceCell.TryParse,
                // which gets the same ID map.
                if (!(v is IDimensionMetaData)) return Cell.DorriliaReferenceCell.TryParse(s, v, _, validDimensionIDs, out cell);
                var d = (IDimensionMetaData) v;
                // Metadata whose ID is missing from the map yields no cell and a false result, so
                // the parse is reported as failed.
                cell = validDimensionIDs.ContainsKey(d.ID)
                    ? new Cell.DorriliaReferenceCell(s, validDimensionIDs[d.ID])
                    : null;
                return cell != null;
            }))
            {
                // Throws NamedRangeNotFoundException when the repository has no range of that name
                // on this sheet.
                var (found, shape) = await rangeRepo.Read(rangeName, sheet.FullName);
                if (!found) throw new NamedRangeNotFoundException(rangeName);

                var range = new NamedMutableShapeRange(rangeName, sheet, shape);
                await cellRepo.PopulateMutableShapeRange<Cell.DorriliaReferenceCell>(range, shape.Size);
                return range;
            }
        }

        /// <summary>
        /// An iterator, so the dummy-header bookkeeping below runs only when the caller starts
        /// enumerating, and it yields a single action.
        /// </summary>
        private static IEnumerable<Action<ISheet>> UpdateRangesFromConnection(
            IDictionary<IPivotable, IList<IDimensionMetaData>> rowDimensions,
            IDictionary<IPivotable, IList<IDimensionMetaData>> colDimensions,
            List<ConnectionChange> changeReport, IMutableShapeRange rowRange, IMutableShapeRange columnRange, List<object[]> filters = null)
        {
            var addedMetaData = new LinkedList<IDimensionMetaData>();
            var removedMetaData = new LinkedList<long>();
            // Shared between the row and column calls, so their placeholder IDs never collide; for
            // example, two empty-handled row pivotables take -1 and -2 and the first column
            // pivotable takes -3.
            var dummyRangeStart = 1;
            AddRemoveDummyHeadersCartesian(rowDimensions, rowRange, addedMetaData, removedMetaData, ref dummyRangeStart);
            // This call sees whatever the row call put into addedMetaData, so if rows received
            // placeholders, the column range only queues its existing negative-ID cells for
            // removal.
            AddRemoveDummyHeadersCartesian(colDimensions, columnRange, addedMetaData, removedMetaData, ref dummyRangeStart);
            var metaDataMap = GetExcelMetaData(rowDimensions.Select(d => d.Value),
                colDimensions.Select(d => d.Value), changeReport);

            yield return sheet =>
            {
                // ToList makes each InsertMetaData finish computing shapes before the first
                // sheet.Insert runs. Rows and columns are inserted before any removal is applied.
                foreach (var shape in rowRange.InsertMetaData(IteratorOrientation.Vertical, rowDimensions.Values, addedMetaData).ToList())
                    sheet.Insert(shape, ModificationDirection.Vertical);
                foreach (var shape in columnRange.InsertMetaData(IteratorOrientation.Horizontal, colDimensions.Values, addedMetaData).ToList())
                    sheet.Insert(shape, ModificationDirection.Horizontal);
                // Removal uses the opposite iterator orientation to insertion, but the same
                // modification direction on the sheet.
                foreach (var shape in
                    rowRange.RemoveMetaData(IteratorOrientation.Horizontal,
                        removedMetaData).ToList())
                    sheet.Delete(shape, ModificationDirection.Vertical);
                foreach (var shape in
                    columnRange.RemoveMetaData(IteratorOrientation.Vertical,
                        removedMetaData).ToList())
                    sheet.Delete(shape, ModificationDirection.Horizontal);
            };
        }

        /// <summary>
        /// Decides whether a header needs placeholder members, and records ID changes in the shared
        /// added and removed lists.
        /// </summary>
        public static void AddRemoveDummyHeadersCartesian(IDictionary<IPivotable, IList<IDimensionMetaData>> dimensionDictionary, IMutableShapeRange headerRange, LinkedList<IDimensionMetaData> addedMetaData, LinkedList<long> removedMetaData, ref int dummyRangeStart)
        {
            // Once placeholders exist, any cell in this range with a negative ID is an old
            // placeholder, and its ID is queued for removal.
            if (addedMetaData.Count > 0)
            {
                //Remove all members that are < 0
                headerRange.GetColumnEnumerable().SelectMany(c => c.ToList()).Select(c => c.Cell).OfType<Cell.DorriliaReferenceCell>().Where(d => d.MetaData.ID < 0).ToList().ForEach(d => removedMetaData.AddLast(d.MetaData.ID));
                return;
            }
            else if (dimensionDictionary.All(c => c.Value.Any()))
            {
                //Cartesian has no dummy, exit
                return;
            }

            // Reached only when at least one pivotable has no members; every pivotable is then
            // reset. Example: A=[5,7], B empty, start 1 gives removed 5 and 7, A=[-1], B=[-2],
            // added -1 and -2, start 3.
            foreach (var headerDimensionList in dimensionDictionary)
            {
                if (headerDimensionList.Value.Any())
                {
                    foreach (var id in headerDimensionList.Value.Select(d => d.ID))
                        removedMetaData.AddLast(id);
                    headerDimensionList.Value.Clear();
                }

                headerDimensionList.Value.Add(new DimensionMember {ID = -dummyRangeStart});
                // The list entry and the added entry are two separate DimensionMember instances,
                // from different model namespaces, that share the same negative ID.
                addedMetaData.AddLast(new Plugins.Data.Quatavio.Models.DimensionMember {ID = -dummyRangeStart});
                dummyRangeStart++;
            }
        }


        /// <summary>
        /// Sorts change-report entries into per-axis lists of member-ID hashes, then produces
        /// delete actions followed by insert actions.
        /// </summary>
        private static IEnumerable<Action<ISheet>> UpdateRangesFromConnection_NonCartesian(
            IEnumerable<IEnumerable<IDimensionMetaData>> rowDimensions,
            IEnumerable<IEnumerable<IDimensionMetaData>> colDimensions,
            List<ConnectionChange> changeReport, IMutableShapeRange rowRange, IMutableShapeRange columnRange)
        {
            //Add/remove dummy headers if necessary
            var width = rowRange.Width;
            var height = columnRange.Width;

            var addedColumnMembers = new LinkedList<SeedFactorHash<long>>();
            var addedRowMembers = new LinkedList<SeedFactorHash<long>>();
            var removedColumnMembers = new LinkedList<SeedFactorHash<long>>();
            var removedRowMembers = new LinkedList<SeedFactorHash<long>>();
            // MemberMoved satisfies both conditions below, so a moved member is deleted and then
            // reinserted. When both Column and Row are set, Column wins.
            foreach (var change in changeReport)
            {
                if(change.Change.HasFlag(ChangeType.MemberAdded)||
                   change.Change.HasFlag(ChangeType.MemberUnavailable)||
                   change.Change.HasFlag(ChangeType.MemberMoved)||
                   change.Change.HasFlag(ChangeType.MemberHasBeenDeselected)||
                   change.Change.HasFlag(ChangeType.MemberFilteredOut))
                    {
                        if (change.Change.HasFlag(ChangeType.Column))
                        {
                            addedColumnMembers.AddLast(change.MemberIds);
                        }

                        else if (change.Change.HasFlag(ChangeType.Row))
                        {
                            addedRowMembers.AddLast(change.MemberIds);
                        }
                    }

                if(change.Change.HasFlag(ChangeType.MemberRemoved) ||
                   change.Change.HasFlag(ChangeType.MemberHasBeenRemoved) ||
                   change.Change.HasFlag(ChangeType.MemberMoved)||
                   change.Change.HasFlag(ChangeType.MemberHasBeenSelected))
                {
                    if (change.Change.HasFlag(ChangeType.Column))
                    {
                        removedColumnMembers.AddLast(change.MemberIds);
                    }

                    else if (change.Change.HasFlag(ChangeType.Row))
                    {
                        removedRowMembers.AddLast(change.MemberIds);
                    }
                }
            }

            var columnDims = colDimensions.Select(c => c.ToList()).ToList();
            var rowDims = rowDimensions.Select(c => c.ToList()).ToList();
            var dummyStart = 1;
            // Column dimensions are matched against the row change lists, and row dimensions
            // against the column lists.
            columnDims =
                AddRemoveDummyHeadersNonCartesian(columnRange, columnDims, height, removedRowMembers,
                    addedRowMembers, ref dummyStart);
            rowDims = AddRemoveDummyHeadersNonCartesian(rowRange, rowDims, width, removedColumnMembers,
                addedColumnMembers, ref dummyStart);
            // Entries collected in the added lists drive deletion from both ranges.
            var rowMemberRemovalShapes =
                rowRange.RemoveMetaData(IteratorOrientation.Horizontal, addedColumnMembers.Concat(addedRowMembers));
            var columnRemovalShapes =
                columnRange.RemoveMetaData(IteratorOrientation.Vertical, addedColumnMembers.Concat(addedRowMembers));
            // Entries collected in the removed lists drive insertion.
            var rowInsertionShapes = rowRange.InsertMetaData(IteratorOrientation.Horizontal, rowDims, removedColumnMembers);
            var columnInsertionShapes =
                columnRange.InsertMetaData(IteratorOrientation.Vertical, columnDims, removedRowMembers);

            // All delete actions are yielded before any insert action. Each lambda captures its
            // own shape.
            foreach (var shape in rowMemberRemovalShapes)
                yield return sheet => sheet.Delete(shape, ModificationDirection.Vertical);

            foreach (var shape in columnRemovalShapes)
                yield return sheet => sheet.Delete(shape, ModificationDirection.Horizontal);

            foreach (var shape in rowInsertionShapes)
                yield return sheet => sheet.Insert(shape, ModificationDirection.Vertical);

            foreach (var shape in columnInsertionShapes)
                yield return sheet => sheet.Insert(shape, ModificationDirection.Horizontal);
        }
    }
}
