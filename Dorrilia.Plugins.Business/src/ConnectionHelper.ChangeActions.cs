/*
 * Fetches the member and line-item metadata of a module's pivotables, and turns a connection
 * change report into sheet edits. ReadPivotables runs one member read per dimension plus one
 * line-item read at the same time, and keys the results by dimension or by the module.
 * GetConnectionChangeActions sorts changes into row or column additions and removals. It then
 * edits the row and column header ranges and the column filter list, and yields delete and insert
 * actions for the caller to apply to a sheet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using Dorrilia.CoreLib.Collections.Generic2d;
using Dorrilia.CoreLib.Maths2d;
using Dorrilia.Integrations.Connection;
using Dorrilia.Plugins.Business.Cell;
using Dorrilia.Plugins.Data;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Data.Repositories;
using Dorrilia.Spreadsheet.Cell;
using Dorrilia.Spreadsheet.Range;
using Dorrilia.Spreadsheet.Sheet;

namespace Dorrilia.Plugins.Business
{
  public static partial class ConnectionHelper
  {
    public static async Task<Dictionary<IPivotable, IList<IDimensionMetaData>>> ReadPivotables(
      IDimensionMemberRepository memberRepo,
      Guid workspaceID,
      Guid modelID,
      long moduleID,
      long viewID,
      long[] selectedPageMembers,
      IDimensionRepository dimRepo,
      ILineItemRepository lineItemsRepo,
      Module module,
      CancellationTokenSource cts)
    {
      // When cts is null, a default token is used instead, and that token can never be cancelled.
      IList<Dimension> dimensions = await dimRepo.Read(workspaceID, modelID, moduleID, cts != null ? cts.Token : new CancellationToken()).ToList();
      // Each dimension's members are read in batches of 25000 up to its MemberCount, limited to
      // the selected page members. The module's line items are appended as one more read. Reading
      // task.Result inside ContinueWith means that any failed read makes the awaited WhenAll, and
      // so the whole call, fail.
      var results = await Task.WhenAll(dimensions.Select(dimension => ((IObservable<IDimensionMetaData>) memberRepo.ReadParallel<Guid, Guid, long, long, long, IEnumerable<long>, DimensionMember>(workspaceID, modelID, moduleID, viewID, dimension.ID, (IEnumerable<long>) selectedPageMembers, (uint) dimension.MemberCount, 25000U, cts != null ? cts.Token : new CancellationToken())).ToList().ToTask().ContinueWith(task => new { Pivotable = (IPivotable) dimension, MetaData = task.Result })).Append(((IObservable<IDimensionMetaData>) lineItemsRepo.Read(workspaceID, modelID, moduleID, viewID, (IEnumerable<long>) selectedPageMembers, cts != null ? cts.Token : new CancellationToken())).ToList().ToTask().ContinueWith(task => new { Pivotable = (IPivotable) module, MetaData = task.Result })));
      Dictionary<IPivotable, IList<IDimensionMetaData>> dictionary = new Dictionary<IPivotable, IList<IDimensionMetaData>>();
      // Add throws if two reads return the same pivotable key.
      foreach (var data in results)
        dictionary.Add(data.Pivotable, data.MetaData);
      return dictionary;
    }

    /// <summary>
    /// This is an iterator, so none of its body runs until the caller starts enumerating the
    /// returned actions. Until then the ranges and filters stay unchanged.
    /// </summary>
    public static IEnumerable<Action<ISheet>> GetConnectionChangeActions(
      List<ConnectionChange> changeReport,
      IDictionary<IPivotable, IList<IDimensionMetaData>> rowDimensions,
      IDictionary<IPivotable, IList<IDimensionMetaData>> colDimensions,
      IMutableShapeRange rowRange,
      IMutableShapeRange columnRange,
      List<object[]> filters)
    {
      LinkedList<long> removedRowMembers = new LinkedList<long>();
      LinkedList<long> removedColumnMembers = new LinkedList<long>();
      LinkedList<IDimensionMetaData> addedRowMembers = new LinkedList<IDimensionMetaData>();
      LinkedList<IDimensionMetaData> addedColumnMembers = new LinkedList<IDimensionMetaData>();
      foreach (ConnectionChange change in changeReport)
      {
        // A moved member is listed both as removed and as added, so it is taken out and then
        // reinserted. A pivotable found among the row keys is treated as a row even if the column
        // keys also hold it. A change whose pivotable is in neither is dropped.
        if (change.Change.HasFlag(ChangeType.MemberRemoved) || change.Change.HasFlag(ChangeType.MemberFilteredOut) || change.Change.HasFlag(ChangeType.MemberMoved))
        {
          if (rowDimensions.Keys.Select<IPivotable, long>(key => key.ID).Contains<long>(change.PivotableID))
            removedRowMembers.AddLast(change.MemberID);
          else if (colDimensions.Keys.Select<IPivotable, long>(key => key.ID).Contains<long>(change.PivotableID))
            removedColumnMembers.AddLast(change.MemberID);
        }
        if (change.Change.HasFlag(ChangeType.MemberAdded) || change.Change.HasFlag(ChangeType.MemberInserted) || change.Change.HasFlag(ChangeType.MemberMoved))
        {
          if (rowDimensions.Keys.Select<IPivotable, long>(key => key.ID).Contains<long>(change.PivotableID))
            addedRowMembers.AddLast(change.Member);
          else if (colDimensions.Keys.Select<IPivotable, long>(key => key.ID).Contains<long>(change.PivotableID))
            addedColumnMembers.AddLast(change.Member);
        }
      }
      // Gathers every reference cell value from both header ranges into one set of distinct
      // values.
      long[] allVals = rowRange.GetColumnEnumerable().SelectMany<ICellLine, long>(col => Dorrilia.Spreadsheet.Extensions.OfType<DorriliaReferenceCell>((IEnumerable<PositionedCell>) col).Select<DorriliaReferenceCell, long>(cell => cell.Value)).Union<long>(columnRange.GetColumnEnumerable().SelectMany<ICellLine, long>(col => Dorrilia.Spreadsheet.Extensions.OfType<DorriliaReferenceCell>((IEnumerable<PositionedCell>) col).Select<DorriliaReferenceCell, long>(cell => cell.Value))).ToArray<long>();
      // For example, a smallest value of -3 gives counter 4, a smallest value of 5 gives -4, and
      // no values gives 1. The column call uses the shared counter first, then the row call.
      int counter = allVals.Any<long>() ? -(int) allVals.Min() + 1 : 1;
      ConnectionHelper.AddRemoveDummyHeadersCartesian(colDimensions, columnRange, addedColumnMembers, removedColumnMembers, ref counter);
      ConnectionHelper.AddRemoveDummyHeadersCartesian(rowDimensions, rowRange, addedRowMembers, removedRowMembers, ref counter);
      // Both ranges drop the combined row and column removals, and all removals are worked out
      // before any inserts.
      IEnumerable<ImmutableRectangle> removed1 = rowRange.RemoveMetaData(IteratorOrientation.Vertical, removedRowMembers.Concat<long>(removedColumnMembers));
      List<ImmutableRectangle> removed2 = columnRange.RemoveMetaData(IteratorOrientation.Horizontal, removedRowMembers.Concat<long>(removedColumnMembers)).ToList<ImmutableRectangle>();
      IEnumerable<ImmutableRectangle> shapes1 = rowRange.InsertMetaData(IteratorOrientation.Vertical, rowDimensions.Values, addedRowMembers);
      List<ImmutableRectangle> inserted1 = columnRange.InsertMetaData(IteratorOrientation.Horizontal, colDimensions.Values, addedColumnMembers).ToList<ImmutableRectangle>();
      // filters holds one entry per column. Calling RemoveAt at the same X Width times removes a
      // block: X 4 with Width 2 drops the entries at 4 and 5. Inserted columns get empty
      // three-slot placeholders.
      if (filters != null)
      {
        foreach (ImmutableRectangle immutableRectangle in removed2)
        {
          for (int index = 0; index < immutableRectangle.Width; ++index)
            filters.RemoveAt(immutableRectangle.X);
        }
        foreach (ImmutableRectangle immutableRectangle in inserted1)
        {
          for (int index = 0; index < immutableRectangle.Width; ++index)
            filters.Insert(immutableRectangle.X, new object[3]);
        }
      }
      // Actions are yielded as row deletes, column deletes, row inserts, then column inserts,
      // which is the order in which their shapes were computed.
      foreach (ImmutableRectangle shape in removed1)
        yield return sheet => sheet.Delete(shape, ModificationDirection.EntireRows);
      foreach (ImmutableRectangle shape in removed2)
        yield return sheet => sheet.Delete(shape, ModificationDirection.EntireColumns);
      foreach (ImmutableRectangle shape in shapes1)
        yield return sheet => sheet.Insert(shape, ModificationDirection.EntireRows);
      foreach (ImmutableRectangle shape in inserted1)
        yield return sheet => sheet.Insert(shape, ModificationDirection.EntireColumns);
    }
  }
}
