/*
 * Writes the header block that sits above an imported grid on a worksheet. DrawHeader works out
 * where the block starts and has AddHeader fill in the model name, a last-refresh timestamp and
 * the module name. It then passes the same start row to the page selector writer and sizes the
 * starting column. The block spans two header rows plus one row per page dimension, and the merged
 * outline is drawn only on the first import.
 */
using System;
using System.Linq;
using Dorrilia.Addins.Excel.Connection.States;
using Dorrilia.Addins.Excel.Import.Utils.Grid.Ranges;
using Dorrilia.Addins.Excel.Import.Utils.Grid.Sheet;
using Dorrilia.Addins.Excel.Properties;
using Dorrilia.Addins.Excel.States;
using Dorrilia.Addins.Excel.Utils;
using Quatavio.Service.Client.BModel;
using Dorrilia.Redux;
using Microsoft.Office.Interop.Excel;
using Model = Quatavio.Service.Client.BModel.Model;
using Module = Quatavio.Service.Client.BModel.Module;

namespace Dorrilia.Addins.Excel.Import.Utils.Grid
{
    public static class ConnectionHeader
    {
        public static void DrawHeader(ConnectionWorker conWorker, GridWorker gridWorker, IStore<AppState> store, bool firstImport)
        {
            // Start and end metrics with the same key bracket the whole header drawing.
            DevMetricsHelper.DispatchStartMetric("ADD_HEADER_PAGE_SELECTORS");
            Worksheet sheet = conWorker.Sheet;
            var rowColumnHeaderSize = gridWorker.RowColumnLabelSizes.RowWidth + gridWorker.RowColumnLabelSizes.ColumnWidth;
            var connection = conWorker.Connection;
            // Steps back two header rows plus one row per page dimension from the grid's start;
            // e.g. RowOffset 10 with 3 page dimensions gives 5, so the header text lands in rows 6
            // and 7.
            var pageHeaderRowOffSet = conWorker.RowOffset - 2 - connection.PageDimensions.Count;
            ConnectionHeader.AddHeader(sheet, pageHeaderRowOffSet, conWorker.ColumnOffset,
                rowColumnHeaderSize, connection, store.GetState().Dorrilia, firstImport);
            ConnectionHeaderPageSelectorValuesRange.AddPageSelectorValues(sheet, 
                pageHeaderRowOffSet, conWorker.ColumnOffset,connection, connection.PageDimensions);
            
            // Element 1 of StartingCell is parsed as the column number; a non-numeric value makes
            // int.Parse throw.
            dynamic rowHeaders = sheet.Columns[int.Parse(connection.StartingCell[1])];
            rowHeaders?.Autofit();
            dynamic column = sheet.Columns[int.Parse(connection.StartingCell[1])]?.Width;
            // Widths under 20 are raised to 20 after autofitting.
            if (column < 20)
            {
                sheet.Columns[int.Parse(connection.StartingCell[1])].Width = 20;
            }
            DevMetricsHelper.DispatchEndMetric("ADD_HEADER_PAGE_SELECTORS");
        }

        public static void AddHeader(Worksheet sheet, int rowOffset, int columnOffset, int headerWidth, 
                                    ConnectionModel connection, DorriliaState dorriliaState, bool firstImport)
        {
            var workspaceId = connection.WorkspaceId;
            var modelId = connection.ModelId;
            var moduleId = connection.ModuleId;
            var modelDetails = dorriliaState.GetModel(workspaceId, modelId);
            var moduleDetails = dorriliaState.GetModuleWithLineItems(modelId, moduleId);
            dynamic lastRefreshHeaderRange =
                sheet.Cells[rowOffset + 1, columnOffset + 2];
            dynamic modelHeaderRange =
                sheet.Cells[rowOffset + 1, columnOffset + 1];
            // Each value is written as a 1x1 object array; the model name goes in the first header
            // row and the refresh time one column to its right.
            modelHeaderRange.Value2 = new object[,] { { "Model " + modelDetails.Name } };
            // The timestamp uses the local clock and the current culture's short date and time
            // formats.
            lastRefreshHeaderRange.Value2 = new object[,]
            {
                {
                    $@"Last Refresh: {DateTime.Now.ToShortDateString()} {DateTime.Now.ToShortTimeString()}"
                }
            };
            dynamic moduleCell = sheet.Cells[rowOffset + 2, columnOffset + 1];
            moduleCell.Value2 = new object[,]
            {
                {
                    $@"Module {moduleDetails.Name}"
                }
            };
            // The outline covers headerWidth columns and the two header rows plus one per page
            // dimension, the same span DrawHeader reserves; later imports skip it.
            if (firstImport)
            {
                var pageRange = SheetManager.GetRange(sheet, columnOffset + 1, rowOffset + 1,
                    headerWidth, 2 + connection.PageDimensions.Count);
                RangeHelper.ApplyVisualMergeRange(pageRange, XlLineStyle.xlContinuous);
            }
        }
    }
}
