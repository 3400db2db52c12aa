/*
 * Wires a worksheet's Change and SelectionChange events to static handlers that forward to the
 * shared Store. A change whose target is more than one row tall or one column wide is passed to
 * RangeManager.HandleAddingFirstRowOrColumn. Change handling is skipped while
 * SheetManager.ActivateSheetListenerOn is false.
 */
using Dorrilia.Addins.Excel.Import.Actions;
using Dorrilia.Addins.Excel.Import.Utils.Grid.Sheet;
using Dorrilia.Addins.Excel.States;
using Dorrilia.Redux;
using Ninject;
using Range = Microsoft.Office.Interop.Excel.Range;

namespace Dorrilia.Addins.Excel.Import.Utils.Grid.Listeners
{
    public static class WorksheetListener
    {
        /// <summary>
        /// Hooks the sheet's change and selection events to the handlers below (once per sheet).
        /// </summary>
        public static void AddWorksheetListeners(Microsoft.Office.Interop.Excel.Worksheet sheet)
        {
            // Removing before adding means a repeated call on the same sheet leaves one
            // subscription per event, not two.
            sheet.SelectionChange -= Worksheet_SelectionChange;
            sheet.SelectionChange += Worksheet_SelectionChange;
            sheet.Change -= Worksheet_Change;
            sheet.Change += Worksheet_Change;
        }

        public static void Worksheet_SelectionChange(Range target)
        {
            HandleSelectOnCell(target, Store.Instance);
        }

        public static void Worksheet_Change(Range target)
        {
            if (!SheetManager.ActivateSheetListenerOn) return;
            HandleCellChange(target, Store.Instance);
        }

        public static void HandleSelectOnCell(Range target, IStore<AppState> store)
        {
        }

        public static void HandleCellChange(Range target, IStore<AppState> store)
        {
            // Any target wider or taller than a single cell goes to RangeManager, and nothing
            // after this check runs for it.
            if (target.Rows.Count != 1 || target.Columns.Count != 1)
            {
                RangeManager.HandleAddingFirstRowOrColumn(target, store);
                return;
            }
        }
    }
}
