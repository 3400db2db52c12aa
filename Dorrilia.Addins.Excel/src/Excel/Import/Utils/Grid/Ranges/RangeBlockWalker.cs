/*
 * Scans a 1-based grid whose first columnHeight rows hold column labels and whose first rowWidth
 * columns hold row labels, and splits the data area into rectangular blocks. For each data cell it
 * builds the row and column label tuples and asks a caller-supplied Reduce whether the cell can
 * start or extend a block. The accumulator that Reduce returns is threaded through the walk and
 * handed to Apply, which builds the result. FindGroups visits cells row by row, skips cells
 * already covered, and calls FindGroup, which grows each block with FindEndCell.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Quatavio.Service.Client;
using Quatavio.Service.Client.BModel;

namespace Dorrilia.Addins.Excel.Import.Utils.Grid.Ranges
{
    public static class RangeBlockWalker
    {
    /// <summary>
    /// Returns null to reject the cell, otherwise the new accumulator; accumulator is null when the
    /// cell would start a block, and newRow marks the first cell tried in a row.
    /// </summary>
    public delegate object Reduce(
      object cell,
      Tuple<MemberHashedValuesEnumerable, MemberHashedValuesEnumerable> labels,
      object accumulator,
      bool newRow);

    /// <summary>
    /// Builds the block result from its bounds and final accumulator; FindGroups drops a null
    /// return.
    /// </summary>
    public delegate RangeProperty Apply(RangeProperty range, object accumulator);

    public static List<RangeProperty> FindGroups(
      object[,] sheet,
      int rowWidth,
      int columnHeight,
      RangeBlockWalker.Reduce reduce,
      RangeBlockWalker.Apply apply)
    {
      // Holds every (row, column) covered by an accepted block, so those cells are never tried
      // again as start cells.
      HashSet<Tuple<int, int>> valueTupleSet = new HashSet<Tuple<int, int>>();
      List<RangeProperty> rangePropertyList = new List<RangeProperty>();
      for (int index1 = columnHeight + 1; index1 <= sheet.GetLength(0); ++index1)
      {
        // True only for the first uncovered cell tried in each row, even when that cell starts no
        // block.
        bool newVisitedRow = true;
        for (int index2 = rowWidth + 1; index2 <= sheet.GetLength(1); ++index2)
        {
          if (!valueTupleSet.Contains(Tuple.Create<int, int>(index1, index2)))
          {
            RangeProperty group = RangeBlockWalker.FindGroup(sheet, rowWidth, columnHeight, new Cell(index1, index2), reduce, apply, newVisitedRow);
            newVisitedRow = false;
            if (group != null)
            {
              Cell rangeStart = group.RangeStart;
              Cell rangeEnd = group.RangeEnd;
              for (int column = rangeStart.Column; column <= rangeEnd.Column; ++column)
              {
                for (int row = rangeStart.Row; row <= rangeEnd.Row; ++row)
                  valueTupleSet.Add(Tuple.Create<int, int>(row, column));
              }
              rangePropertyList.Add(group);
            }
          }
        }
      }
      return rangePropertyList;
    }

    public static List<RangeProperty> FindColumnLabelGroups(object[,] columnRange, CellProperty[,] labels, IList<MemberHashedValuesEnumerable> columnMembers, int rowLabelWidth, int columnLabelHeight, CancellationToken token)
    {
      List<RangeProperty> rangePropertyList = new List<RangeProperty>();
      int length1 = columnRange.GetLength(1);
      // Caches the index found for each label stack, including -1 for a stack that is not found,
      // so repeated stacks skip the linear IndexOf.
      Dictionary<MemberHashedValuesEnumerable, int> dictionary = new Dictionary<MemberHashedValuesEnumerable, int>();
      List<MemberHashedValuesEnumerable> list1 = (from v in columnMembers select v).ToList<MemberHashedValuesEnumerable>();
      for (int index1 = 1; index1 <= length1; ++index1)
      {
            token.ThrowIfCancellationRequested();
        List<DimensionMember> list2 = new List<DimensionMember>();
        for (int index2 = 1; index2 <= columnLabelHeight; ++index2)
        {
          // Empty cells become empty strings, so every key has columnLabelHeight members.
          string str = columnRange[index2, index1]?.ToString() ?? "";
          list2.Add(new DimensionMember()
          {
            Value = str
          });
        }
        MemberHashedValuesEnumerable key = new MemberHashedValuesEnumerable((IEnumerable<DimensionMember>) list2);
        int num = -1;
        if (dictionary.ContainsKey(key))
        {
          num = dictionary[key];
        }
        else
        {
          int index3 = list1.IndexOf(key);
          dictionary[key] = index3;
          num = index3;
        }
        // A column whose label stack is not among columnMembers produces no group.
        if (num >= 0)
        {
          Cell start = new Cell(1, index1);
          Cell end = new Cell(columnLabelHeight, index1);
          RangeProperty range = new RangeProperty(start, end, null, null, null, false, 1);
          int length2 = range.RangeEnd.Row - range.RangeStart.Row + 1;
          int length3 = range.RangeEnd.Column - range.RangeStart.Column + 1;
          range.Value = new object[length2, length3];
          // The block is one column wide, and row index4 gets labels[index4, num], where labels is
          // read from 0; for example, with columnLabelHeight 2, Value gets labels[0,num] and
          // labels[1,num].
          for (int index4 = 0; index4 < length2; ++index4)
          {
            for (int index5 = 0; index5 < length3; ++index5)
              range.Value[index4, index5] = labels[index4, num].Value;
          }
          rangePropertyList.Add(range);
        }
      }
      return rangePropertyList;
    }

    public static RangeProperty FindGroup(
      object[,] sheet,
      int rowWidth,
      int columnHeight,
      Cell startCell,
      RangeBlockWalker.Reduce reduce,
      RangeBlockWalker.Apply apply,
      bool newVisitedRow)
    {
      // A start cell that Reduce rejects yields null, so no block starts there.
      object cell = sheet[startCell.Row, startCell.Column];
      Tuple<MemberHashedValuesEnumerable, MemberHashedValuesEnumerable> cellLabels = RangeBlockWalker.GetCellLabels(sheet, rowWidth, columnHeight, startCell.Row, startCell.Column);
      object accumulator = reduce(cell, cellLabels, (object) null, newVisitedRow);
      if (accumulator == null)
        return (RangeProperty) null;
      Cell endCell = RangeBlockWalker.FindEndCell(sheet, rowWidth, columnHeight, reduce, accumulator, startCell);
      return apply(new RangeProperty(startCell, endCell), accumulator);
    }

    public static Cell FindEndCell(
      object[,] sheet,
      int rowWidth,
      int columnHeight,
      RangeBlockWalker.Reduce reduce,
      object accumulator,
      Cell startCell,
      Cell current = null,
      int maxWith = 5000)
    {
      // Grows right along the current row while Reduce accepts, then tries the start column of the
      // next row. For example, start (3,2) accepted through column 5, then row 4 accepted through
      // column 5 and row 5 rejected, gives end (4,5). If row 4 stopped at column 4, the end is
      // (3,5).
      Cell cell = current ?? startCell;
      bool flag = false;
      int length1 = sheet.GetLength(1);
      int length2 = sheet.GetLength(0);
      while (!flag)
      {
        int column = cell.Column + 1;
        int row = cell.Row;
        // maxWith defaults to 5000, so the first row cannot grow past column 5000.
        if (column <= length1 && column <= maxWith)
        {
          object cell1 = sheet[row, column];
          Tuple<MemberHashedValuesEnumerable, MemberHashedValuesEnumerable> cellLabels = RangeBlockWalker.GetCellLabels(sheet, rowWidth, columnHeight, row, column);
          object obj = reduce(cell1, cellLabels, accumulator, false);
          if (obj != null)
          {
            accumulator = obj;
            cell = new Cell(row, column);
            continue;
          }
        }
        // A later row that ends short of the first row's width is left out, so the block ends
        // with the full row above it.
        if (cell.Row > startCell.Row && cell.Column < maxWith)
          return new Cell(cell.Row - 1, maxWith);
        // Each new row restarts at the block's start column, and Reduce is told it is a new row.
        int num = cell.Row + 1;
        int index = startCell.Column;
        if (num <= length2)
        {
          object cell1 = sheet[num, index];
          Tuple<MemberHashedValuesEnumerable, MemberHashedValuesEnumerable> cellLabels = RangeBlockWalker.GetCellLabels(sheet, rowWidth, columnHeight, num, index);
          object obj = reduce(cell1, cellLabels, accumulator, true);
          if (obj != null)
          {
            accumulator = obj;
            // Once a second row starts, every following row must reach this end column.
            maxWith = cell.Column;
            cell = new Cell(num, index);
            continue;
          }
        }
        // The walk stops when the next row is outside the sheet or its first cell is rejected, so
        // the last accepted cell is the end.
        flag = true;
      }
      return cell;
    }

    /// <summary>
    /// Row labels come from columns 1 to rowLabelWidth of the given row, and column labels from
    /// rows 1 to columnLabelHeight of the given column.
    /// </summary>
    public static Tuple<MemberHashedValuesEnumerable, MemberHashedValuesEnumerable> GetCellLabels(
      object[,] cells,
      int rowLabelWidth,
      int columnLabelHeight,
      int row,
      int column)
    {
      // Label cells are converted to text, so non-string values such as numbers are accepted.
      List<DimensionMember> list1 = Enumerable.Range(0, rowLabelWidth).Select<int, DimensionMember>((Func<int, DimensionMember>) (index => RangeBlockWalker.GetDimensionMember(cells[row, index + 1]?.ToString()))).ToList<DimensionMember>();
      List<DimensionMember> list2 = Enumerable.Range(0, columnLabelHeight).Select<int, DimensionMember>((Func<int, DimensionMember>) (index => RangeBlockWalker.GetDimensionMember(cells[index + 1, column]?.ToString()))).ToList<DimensionMember>();
      return Tuple.Create<MemberHashedValuesEnumerable, MemberHashedValuesEnumerable>(new MemberHashedValuesEnumerable((IEnumerable<DimensionMember>) list1), new MemberHashedValuesEnumerable((IEnumerable<DimensionMember>) list2));
    }

    /// <summary>
    /// Text that TryParseDorriliaCell cannot read gives an empty DimensionMember instead of an
    /// error. Parsed text carries the id and uses the name as both Name and Value.
    /// </summary>
    private static DimensionMember GetDimensionMember(string cellValue)
    {
      long id;
      string name;
      return !SerializerHelper.TryParseDorriliaCell(cellValue, out id, out name) ? new DimensionMember() : new DimensionMember()
      {
        Id = id,
        Name = name,
        Value = name
      };
    }
  }
}
