/*
 * Refreshes the worksheet tied to the active connection when the grid's context menu is used. It
 * looks up that connection's sheet metadata, reads the sheet, and lets CanUserContinue decide
 * whether to proceed. It then runs PerformRefresh inside the active-workbook scope and notifies
 * listeners. Two known exceptions are turned into message boxes.
 */
using System;
using Dorrilia.CoreLib.Threading.Tasks;
using Dorrilia.Spreadsheet.Sheet;
using Dorrilia.Integrations.Connection.Exceptions;
using Dorrilia.Integrations.Connection.Interfaces;
using Dorrilia.Plugins.Excel.GUI.Interfaces;

namespace Dorrilia.Plugins.Excel.GUI
{
    public partial class AppController : ISessionManager, IDisposable
    {

        #region Sheet refresh and syne
        /// <summary>
        /// The entry point for the context menu on a grid
        /// </summary>
        public async void RefreshAndSyncActiveCellsWorksheet()
        {
            // This stays null when the tracker has no metadata for the active connection. The null
            // sheet is still handed to CanUserContinue, which decides whether the refresh goes
            // ahead.
            ISheet activeSheet = null;
            if (((IConnectionSheetTracker)_connectionTracker).TryGetSheetMetaData(ActiveConnection.Guid,
                    out ISheetMetadata sheetMetaData))
            {
                activeSheet = await _kernelFacade.SheetRepository.Read(sheetMetaData.SheetId).ContinueOnCurrentThread();
            }

            if (CanUserContinue(activeSheet, ActiveConnection, DorriliaCheck.RefreshWithErrors))
            {
                try
                {
                    // The scope returned by WithActiveWorkbook is disposed once PerformRefresh
                    // completes or throws.
                    using (await _excelConnection.WithActiveWorkbook())
                    {
                        // the following lines are to force the instantiation of ICache to ensure caches are listening for dirty cells
                        var nameRepo = _kernelFacade.NamedRangeRepository;
                        var cellRepo = _kernelFacade.CellRepository;
                        var cellFactory = _kernelFacade.CellFactory;

                        await PerformRefresh(activeSheet, ActiveConnection,
                            ProgressType.Refresh, null, true);
                    }

                    // This is reached only when PerformRefresh finishes without throwing.
                    CallOnValueChanged(); //refresh rem sizes and disable refresh and push buttons
                }
                catch (DuplicateAxisInViewException)
                {
                    DorriliaMessageBox.Show(null, UIStrings.MessageDlg_DuplicateViewHeader);
                }
                catch (NoDimensionAvailableException)
                {
                    DorriliaMessageBox.Show(null, UIStrings.MessageDlg_ModuleAccess_NotEnoughDimensions);
                }
            }
        }

        #endregion
    }
}
