using System;
using System.Collections.Generic;
using System.Linq;
using Dorrilia.Addins.Excel.Connection.Wizard.States;
using Dorrilia.Addins.Excel.Selectors;

namespace Dorrilia.Addins.Excel.Connection.Wizard.Select
{
    public static class SelectSelectors
    {
        /// <summary>
        /// Cells the layout would request (selected row members times selected column members; a dimension with no
        /// selection counts 0) and whether Finish may be on: something is selected and the count stays under 1,000,000.
        /// </summary>
        public static Selector<WizardState, Tuple<bool, long>> SelectPageSelector = state =>
        {
            var selected = state.Filter?.SelectedMembersByDimensionId;
            var dimensions = (state.Select?.RowDimensions ?? new List<Quatavio.Service.Client.BModel.Dimension>())
                .Concat(state.Select?.ColumnDimensions ?? new List<Quatavio.Service.Client.BModel.Dimension>());
            var count = dimensions.Aggregate(1L, (product, d) => product * (selected != null && selected.TryGetValue(d.Id, out var members) ? members.Count : 0));
            return Tuple.Create(count > 0 && count < 1000000, count);
        };
    }
}
