/*
 * Holds a grid cell chosen for the text template: its display text plus the row and column entity
 * ids that locate it. The overloaded equality compares these by value, so two separately built
 * instances for the same cell count as equal.
 */
using System.Collections.Generic;


using System.Linq;

namespace Dorrilia.Office.AddIn.UI.WPF.ViewModels.AddComponent
{
    public class SelectedCellDetailsViewModel
    {
        public string CellContent { get; set; }

        public List<long> ColumnEntityLongIds { get; set; }

        public List<long> RowEntityLongIds { get; set; }

        public static bool operator ==(SelectedCellDetailsViewModel a, SelectedCellDetailsViewModel b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }
            if ((ReferenceEquals(a, null)) || (ReferenceEquals(b, null)))
            {
                return false;
            }

            // The id lists are compared as sets in both directions, so order and repeats are
            // ignored: [1, 1, 2] equals [2, 1]. Both instances' lists must be non-null for Except
            // to run.
            return a.CellContent == b.CellContent
                   && !a.RowEntityLongIds.Except(b.RowEntityLongIds).Any()
                   && !b.RowEntityLongIds.Except(a.RowEntityLongIds).Any()
                   && !a.ColumnEntityLongIds.Except(b.ColumnEntityLongIds).Any()
                   && !b.ColumnEntityLongIds.Except(a.ColumnEntityLongIds).Any();
        }

        public static bool operator !=(SelectedCellDetailsViewModel a, SelectedCellDetailsViewModel b)
        {
            return !(a == b);
        }
    }
}
