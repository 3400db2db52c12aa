/*
 * Reads back a grid that is already on the sheet: its two named label ranges, their sizes and
 * their contents. Sizes come from each range's column and row counts, in the same argument order
 * ConnectionWorker uses for its label grids. The range contents are taken through
 * RangeHelper.CleanRangeFormula.
 */
using Microsoft.Office.Interop.Excel;
using Dorrilia.Addins.Excel.Import.Utils.Grid.Model;
using Dorrilia.Addins.Excel.Import.Utils.Grid.Ranges;
using Dorrilia.Addins.Excel.Import.Utils.Grid.Sheet;

namespace Dorrilia.Addins.Excel.Import.Utils.Grid
{
    public class GridWorker
    {
        public Range RowLabelRange { get; set; }
        public Range ColumnLabelRange { get; set; }
        public RowColumnLabelSizes RowColumnLabelSizes { get; set; }
        public object[,] RowLabelRangeValue { get; set; }
        public object[,] ColumnLabelRangeValue { get; set; }

        public static GridWorker InitGridWorker(Worksheet sheet)
        {
            var worker = new GridWorker();
            worker.RowLabelRange = SheetManager.FindRangeByName(sheet, "RowLabelsRange");
            worker.ColumnLabelRange = SheetManager.FindRangeByName(sheet, "ColumnLabelsRange");
            // The order is row label width, row label height, column label width and column label
            // height, matching ConnectionWorker's RowColumnLabelSizes.
            worker.RowColumnLabelSizes = new RowColumnLabelSizes(worker.RowLabelRange.Columns.Count,
                worker.RowLabelRange.Rows.Count, worker.ColumnLabelRange.Columns.Count,
                worker.ColumnLabelRange.Rows.Count);
            worker.RowLabelRangeValue = RangeHelper.CleanRangeFormula(worker.RowLabelRange);
            worker.ColumnLabelRangeValue = RangeHelper.CleanRangeFormula(worker.ColumnLabelRange);
            return worker;
        }
    }
}
