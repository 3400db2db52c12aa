/*
 * Reacts to three action types with Excel side effects, then hands each action to the next
 * middleware. When query-result processing ends, it drains the shared
 * RangeBlockProcessor.ProcessingResultCache. Each cached result is written to a sheet and its
 * connection is persisted, then the import is marked done and the label state is reset. A created
 * connection is selected and synchronized, and a changed list-cell item is written to the
 * workbook.
 */
using System.Collections.Generic;

using Dorrilia.Addins.Excel.Connection.Actions;
using Dorrilia.Addins.Excel.Import.Actions;
using Dorrilia.Addins.Excel.Import.States;
using Dorrilia.Addins.Excel.Import.Utils;
using Dorrilia.Addins.Excel.Import.Utils.Grid;
using Dorrilia.Addins.Excel.Import.Utils.Grid.Ranges;
using Dorrilia.Addins.Excel.States;
using Dorrilia.Addins.Excel.TaskPane.ListCell.Actions;
using Dorrilia.Addins.Excel.TaskPane.PageSelectors.Actions;
using Dorrilia.Redux;

using ExcelDna.Integration;

namespace Dorrilia.Addins.Excel.Import.Middlewares
{
    using Excel = Microsoft.Office.Interop.Excel;

    public static class GridMiddlewares
    {
        /// <summary>
        /// Handles <see cref="ConnectionCreatedAction"/>, <see cref="QueryResultProcessingEndAction"/> and <see cref="ChangeListCellItemAction"/>
        /// </summary>
        public static Middleware<AppState> FillGridMiddleware = store => next => action =>
        {
            switch (action) {
                case QueryResultProcessingEndAction _: {
                    Excel.Application excelApp = (Excel.Application)ExcelDnaUtil.Application;
                    ImportState importState = store.GetState().Import;
                    bool isImportRunning = importState.Running;
                    bool importCancelled = importState.Cancelled;

                    // A stopped or cancelled import empties the cache first, so the loop below
                    // writes nothing and only the reset steps run.
                    if (!isImportRunning || importCancelled) {
                        RangeBlockProcessor.ProcessingResultCache.Clear();
                    }

                    foreach (QueryResultProcessingSuccessAction cacheEntry in RangeBlockProcessor.ProcessingResultCache) {
                        store.Dispatch(SynchronizeActions.SynchronizeCurrent(cacheEntry.QueryContext, ImportStep.InsertLabels));

                        // The sheet must exist before the grid is filled, and its name is needed
                        // when the connection is persisted below.
                        Excel.Worksheet sheet = Importer.CreateOrUpdateSheets(excelApp, cacheEntry.QueryDataSuccessAction, store);

                        Importer.FillGrid(excelApp, sheet, cacheEntry, store);

                        store.Dispatch(ConnectionActions.PersistConnection(cacheEntry.QueryDataSuccessAction.Connection, sheet.Name));
                    }

                    // Only a running import advances to Done, so an import that is running but
                    // cancelled still gets it.
                    if (isImportRunning) {
                        store.Dispatch(ImportActions.NextStepImport(ImportStep.Done));
                    }

                    // Dispatching empty lists resets the pending row and column label inserts and
                    // the label deletions.
                    store.Dispatch(GridActions.InsertRowLabels(new List<MemberHashedValuesEnumerable>()));
                    store.Dispatch(GridActions.InsertColumnsLabels(new List<MemberHashedValuesEnumerable>()));
                    store.Dispatch(GridActions.DeleteRowLabels(new List<MemberHashedValuesEnumerable>()));
                    // Clearing the cache after the loop stops the same results from being written
                    // again on a later end action.
                    RangeBlockProcessor.ProcessingResultCache.Clear();

                    store.Dispatch(CellListActions.UnselectListCell());
                    break;
                }

                case ConnectionCreatedAction actionCreateConnection: {
                    var connectionId = actionCreateConnection.ConnectionId;

                    var firstImport = actionCreateConnection.FirstImport;

                    store.Dispatch(ConnectionActions.SelectConnection(connectionId));
                    SynchronizeActions.Synchronize(firstImport);

                    break;
                }

                case ChangeListCellItemAction changeListCellItemAction: {
                    Importer.ModifyListCell((Excel.Application)ExcelDnaUtil.Application, changeListCellItemAction.newListCellItem.Label, store);
                    break;
                }
            }

            // Every action, handled or not, reaches the next middleware only after these side
            // effects have run.
            return next(action);
        };
    }
}
