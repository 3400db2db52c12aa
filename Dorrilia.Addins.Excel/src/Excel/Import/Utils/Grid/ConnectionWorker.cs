/*
 * Gathers everything a grid import needs about the selected connection into one ConnectionWorker:
 * the target sheet, label combinations and grids, label sizes, line items, page selections and
 * sheet offsets. InitConnectionWorker reads the store once. It resolves the sheet, then builds row
 * and column label combinations as Cartesian products of each axis's dimensions and turns them
 * into CellProperty grids. The label sizes come from those grids' dimensions, and the offsets are
 * parsed from the connection's starting cell. Other grid writers take these sizes and offsets as
 * their label-size and offset arguments.
 */
using System;
using System.Collections.Generic;
using Microsoft.Office.Interop.Excel;
using Dorrilia.Addins.Excel.Import.Utils.Api;
using Quatavio.Service.Client.BModel;
using Dorrilia.Addins.Excel.Connection.States;
using Dorrilia.Addins.Excel.Import.Utils.Grid.Model;
using Dorrilia.Addins.Excel.Import.Utils.Grid.Ranges;
using Dorrilia.Addins.Excel.Import.Utils.Grid.Sheet;
using System.Linq;
using Dorrilia.Redux;
using Dorrilia.Addins.Excel.States;

namespace Dorrilia.Addins.Excel.Import.Utils.Grid
{
    /// <summary>
    ///  Entity computing and processing elements of a connections
    /// </summary>
    public class ConnectionWorker
    {
        public ConnectionModel Connection { get; set; }
        public Worksheet Sheet { get; set; }
        public RowColumnLabelSizes RowColumnLabelSizes { get; set; }
        public IList<MemberHashedValuesEnumerable> RowLabelCombinations { get; set; }
        public IList<MemberHashedValuesEnumerable> ColumnLabelCombinations { get; set; }
        public CellProperty[,] RowLabels { get; set; }
        public CellProperty[,] ColumnLabels { get; set; }
        public List<LineItem> LineItems { get; set; }
        public IDictionary<long, DimensionMember> SelectedPagesMember { get; set; }
        public int RowOffset { get; set; }
        public int ColumnOffset { get; set; }
        public List<MemberHashedValuesEnumerable> NewRowLabels { get; set; }
        public List<MemberHashedValuesEnumerable> NewColumnLabels { get; set; }
        public List<MemberHashedValuesEnumerable> DeletedColumnLabels { get; set; }
        public List<MemberHashedValuesEnumerable> DeletedRowLabels { get; set; }
        public int LineItemDimInRowIdx { get; set; }
        public int LineItemDimInColumnIdx { get; set; }

        public static ConnectionWorker InitConnectionWorker(Application xlApp, IStore<AppState> store, bool firstImport,
            Worksheet targetWorksheet = null)
        {
            var state = store.GetState();
            var dorrilia = state.Dorrilia;
            var connection = state.Connection.GetSelectedConnection();
            var worker = new ConnectionWorker()
            {
                Connection = connection
            };
            // An explicit targetWorksheet takes precedence over looking up the sheet linked to the
            // connection.
            var sheet = targetWorksheet ?? SheetManager.FindSheetByConnection(xlApp, connection);
            // With no sheet, Sheet and the four new and deleted label lists stay null, while the
            // label grids, sizes and offsets are still computed.
            if (sheet != null)
            {
                worker.Sheet = sheet;
                // Null lists on the connection are replaced by empty ones, so callers can
                // enumerate them without null checks.
                worker.NewRowLabels = connection.NewRowLabels ?? new List<MemberHashedValuesEnumerable>();
                worker.NewColumnLabels = connection.NewColumnLabels ?? new List<MemberHashedValuesEnumerable>();
                worker.DeletedRowLabels = connection.DeletedRowLabels ?? new List<MemberHashedValuesEnumerable>();
                worker.DeletedColumnLabels = connection.DeletedColumnLabels ?? new List<MemberHashedValuesEnumerable>();
            }
            worker.RowLabelCombinations =
                QueryResultManager.GetCartesianProductDim(connection, connection.RowDimensions);
            worker.ColumnLabelCombinations =
                QueryResultManager.GetCartesianProductDim(connection, connection.ColumnDimensions);
            worker.RowLabels =
                QueryResultManager.DimensionToRows(worker.RowLabelCombinations, connection.RowDimensions.Count);
            worker.ColumnLabels = QueryResultManager.DimensionToColumns(worker.ColumnLabelCombinations,
                connection.ColumnDimensions.Count);
            // The connection's module is looked up by model and module id; its LineItems list is
            // stored as is.
            var module = dorrilia.GetModuleWithLineItems(connection.ModelId, connection.ModuleId);
            worker.LineItems = module.LineItems;
            worker.SelectedPagesMember = connection.SelectedPagesMemberByDimensionId;
            // Arguments are row grid width, row grid height, column grid width and column grid
            // height; GetLength(1) is the second array dimension, so it supplies the widths.
            worker.RowColumnLabelSizes = new RowColumnLabelSizes(
                worker.RowLabels.GetLength(1), worker.RowLabels.GetLength(0),
                worker.ColumnLabels.GetLength(1), worker.ColumnLabels.GetLength(0));
            // StartingCell is indexed at [2] for the row and [1] for the column, and each is
            // parsed as an integer minus one. Values "3" and "5" give ColumnOffset 2 and RowOffset
            // 4. A non-numeric part makes int.Parse throw.
            worker.RowOffset = int.Parse(connection.StartingCell[2]) - 1;
            worker.ColumnOffset = int.Parse(connection.StartingCell[1]) - 1;

            // Rows shift down a further 2 plus one per page dimension; with two page dimensions,
            // RowOffset 4 becomes 8.
            worker.RowOffset += 2 + connection.PageDimensions.Count;
            // FindIndex returns −1 when no dimension has Type "LINEITEM"; a dimension with a null
            // Type makes the Equals call throw.
            worker.LineItemDimInRowIdx = connection.RowDimensions.FindIndex(x => x.Type.Equals("LINEITEM"));
            worker.LineItemDimInColumnIdx = connection.ColumnDimensions.FindIndex(x => x.Type.Equals("LINEITEM"));
            return worker;
        }
    }
}
