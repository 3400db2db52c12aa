/*
 * Carries a set of dimensions together with row and column counts of nesting, labels, numeric line
 * items, aggregates and data points. The nullable members can be left unset, which keeps "not
 * provided" apart from zero or false.
 */
using System.Collections.ObjectModel;
using Dorrilia.Office.ClientLibrary.Data;

namespace Dorrilia.Office.AddIn.UI.WPF.ViewModels.AddComponent
{
    public class ViewDimensionsReturnObject
    {
        public ObservableCollection<SyncDimensionViewModel> Dimensions { get; set; }

        public int RowNestedCount { get; set; }

        public int ColNestedCount { get; set; }

        public int RowLabelCount { get; set; }

        public int ColumnLabelCount { get; set; }

        public int RowLabelNumericLineItemCount { get; set; }

        public int ColumnLabelNumericLineItemCount { get; set; }

        public bool? AreAllValuesOnColumnAggregates { get; set; }

        public bool? AreAllValuesOnRowAggregates { get; set; }

        public int? RowAggregateCount { get; set; }

        public int? ColumnAggregateCount { get; set; }

        public int? TotalNumberOfDataPoints { get; set; }
    }
}
