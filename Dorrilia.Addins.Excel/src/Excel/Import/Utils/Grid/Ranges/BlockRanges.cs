/*
 * Holds ten named lists of RangeProperty values, one for each kind of range in a grid block, such
 * as row labels, column labels, values, writables, formats, conflicts and line item styles, and
 * compares two holders list by list. The constructor takes every list as given and exposes each
 * through a get-only property. Equals walks the ten lists in a fixed chain and stops at the first
 * pair that differs.
 */
using System.Collections.Generic;
using System.Linq;

namespace Dorrilia.Addins.Excel.Import.Utils.Grid.Ranges {
  public class BlockRanges {
    public List<RangeProperty> RowLabels { get; }

    public List<RangeProperty> RowLabelsIndented { get; }
    
    public List<RangeProperty> RowLabelsAggregate { get; }

    public List<RangeProperty> ColumnLabelsAggregate { get; }
    
    public List<RangeProperty> ColumnLabels { get; }

    public List<RangeProperty> Values { get;}

    public List<RangeProperty> Writables { get; }

    public List<RangeProperty> Formats { get; }
    public List<RangeProperty> Conflicts { get; }

    public List<RangeProperty> LineItemStyles { get; }
    

    /// <summary>
    /// Each argument is stored as the same list reference, with no copy and no null check, so a
    /// caller that later edits one of these lists also changes this object and its equality result.
    /// </summary>
    public BlockRanges(
      List<RangeProperty> rowLabels,
      List<RangeProperty> rowLabelsIndented,
      List<RangeProperty> rowLabelsAggregate,
      List<RangeProperty> columnLabelsAggregate,
      List<RangeProperty> columnLabels,
      List<RangeProperty> values,
      List<RangeProperty> writables,
      List<RangeProperty> formats,
      List<RangeProperty> conflicts,
      List<RangeProperty> lineItemStyles) {
      RowLabels = rowLabels;
      RowLabelsIndented = rowLabelsIndented;
      RowLabelsAggregate = rowLabelsAggregate;
      ColumnLabelsAggregate = columnLabelsAggregate;
      ColumnLabels = columnLabels;
      Values = values;
      Writables = writables;
      Formats = formats;
      Conflicts = conflicts;
      LineItemStyles = lineItemStyles;
    }

    public override bool Equals(object obj) {
      // Any obj that is not a BlockRanges becomes null through the as cast and so compares
      // unequal.
      return Equals(obj as BlockRanges);
    }

    public bool Equals(BlockRanges other) {
      if (other == null) {
        return false;
      }
      // Each pair of lists matches if both sides hold the same reference, which also covers both
      // being null, or if both are non-null and SequenceEqual finds equal items in the same order
      // using RangeProperty's default equality. So a null list never equals an empty one, and a
      // list [a, b] does not equal [b, a].
      if (RowLabels == other.RowLabels || RowLabels != null && other.RowLabels != null && RowLabels.SequenceEqual(other.RowLabels)) {
        if (RowLabelsIndented == other.RowLabelsIndented || RowLabelsIndented != null && 
            other.RowLabelsIndented != null && RowLabelsIndented.SequenceEqual(other.RowLabelsIndented)) {
          if (RowLabelsAggregate == other.RowLabelsAggregate || RowLabelsAggregate != null && 
              other.RowLabelsAggregate != null && RowLabelsAggregate.SequenceEqual(other.RowLabelsAggregate)) {
            if (ColumnLabels == other.ColumnLabels || ColumnLabels != null && 
                other.ColumnLabels != null && ColumnLabels.SequenceEqual(other.ColumnLabels)) {
              if (ColumnLabelsAggregate == other.ColumnLabelsAggregate || ColumnLabelsAggregate != null && 
                  other.ColumnLabelsAggregate != null && ColumnLabelsAggregate.SequenceEqual(other.ColumnLabelsAggregate)) {
                if (Values == other.Values || Values != null && 
                    other.Values != null && Values.SequenceEqual(other.Values)) {
                  if (Writables == other.Writables || Writables != null && 
                      other.Writables != null && Writables.SequenceEqual(other.Writables)) {
                    if (Formats == other.Formats || Formats != null && 
                        other.Formats != null && Formats.SequenceEqual(other.Formats)) {
                      if (Conflicts == other.Conflicts || Conflicts != null && 
                          other.Conflicts != null && Conflicts.SequenceEqual(other.Conflicts)) {
                        return LineItemStyles == other.LineItemStyles || LineItemStyles != null && 
                        other.LineItemStyles != null && LineItemStyles.SequenceEqual(other.LineItemStyles);
                      }
                    }
                  }
                }
              }
            }
          }
        }
      }
      // Reached when any of the first nine lists differs; the tenth comparison returns its own
      // result directly.
      return false;
    }
    
    public override int GetHashCode() {
      return base.GetHashCode();
    }
  }
}
