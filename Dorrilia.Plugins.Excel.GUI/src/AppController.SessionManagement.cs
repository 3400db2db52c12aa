using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reactive;
using System.Threading.Tasks;
using System.Windows;
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.CoreLib.Maths2d;
using Dorrilia.CoreLib.Threading;
using Dorrilia.CoreLib.Threading.Tasks;
using Installer.Helpers;
using Dorrilia.Integrations.Connection;
using Dorrilia.Integrations.Connection.Classes;
using Dorrilia.Integrations.Connection.Interfaces;
using Dorrilia.Integrations.Connection.Models;
using Dorrilia.Integrations.Common;
using Dorrilia.Integrations.Common.Messages;
using Dorrilia.Integrations.Common.Settings;
using Dorrilia.Integrations.Common.Settings.Classes;
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Integrations.Common.UI.Enumerations;
using Dorrilia.Plugins.Business.Interfaces;
using Dorrilia.Plugins.Excel.GUI.Classes;
using Dorrilia.Plugins.Excel.GUI.Classes.Settings;
using Dorrilia.Plugins.Excel.GUI.Classes.Settings.Features;
using Dorrilia.Plugins.Excel.GUI.Extensions;
using Dorrilia.Plugins.Excel.GUI.Interfaces;
using Dorrilia.Plugins.Excel.GUI.Messages;
using Dorrilia.Plugins.Excel.GUI.Messages.BaseClasses;
using Dorrilia.Plugins.Excel.GUI.Models;
using Dorrilia.Plugins.GUI.Interfaces;
using Dorrilia.Plugins.Logging.LoggingProxy.Interfaces;
using Dorrilia.Plugins.Logging.ProcessMetrics;
using Dorrilia.Spreadsheet;
using Dorrilia.Spreadsheet.Cell;
using Dorrilia.Spreadsheet.Excel.Connection;
using Dorrilia.Spreadsheet.Range;
using Dorrilia.Spreadsheet.Repository;
using Dorrilia.Plugins.Excel.GUI.ViewModels;
using Dorrilia.Plugins.Excel.GUI.Views;
using Newtonsoft.Json;
using Dorrilia.Plugins.Excel.GUI.UserControls;
using System.Windows.Forms;
using Ninject;
using ExcelDna.Integration;
using Dorrilia.Plugins.Data.Quatavio;
using Dorrilia.Spreadsheet.Sheet;

namespace Dorrilia.Plugins.Excel.GUI
{
    /// <summary>
    /// Controller to drive GUI elements/events for WPF.
    /// </summary>
    public partial class AppController : ISessionManager, IDisposable
    {
        #region Excel Link Events

        /// <summary>
        /// Refreshes the and sync worksheets.
        /// </summary>
        /// <param name="connection">The primary connection to refresh and sync with.</param>
        /// <param name="sheet">The currently active sheet.</param>
        /// <param name="groupSheets">The group sheets to sync with.</param>
        /// <param name="changes">Other UI changes.</param>
        /// <param name="fromUi">if set to <c>true</c> [from UI].</param>
        /// <param name="ignorMajorChangesWarning">if set to <c>true</c> [ignore major changes warning].</param>
        /// <returns></returns>
        public async Task<bool> RefreshAndSyncWorksheets(
            DorriliaConnection connection, ISheet sheet, IEnumerable<ISheet> groupSheets,
            List<ConnectionChange> changes = null, bool fromUi = true, bool ignorMajorChangesWarning = false)
        {
            // The refresh work is started inside the logged action, and its task is awaited so
            // the caller observes completion and failures of the refresh.
            Task refreshTask = null;
            _log.LogAction(UserActions.PushToCloud, () => { refreshTask = Action(); });
            if (refreshTask != null)
            {
                await refreshTask;
            }

            async Task Action()
            {
                string activeWorkbookName = _excelConnection.GetNameOfActiveWorkbook();
                IWorkbookSettings connectedWorkbookSettings = this.FetchDefaultOrSavedWorkbookSettings(activeWorkbookName);
                IEnumerable<ISheet> connectionSheets = groupSheets;

                var vm = new RefreshWorkbookViewModel(this._kernelFacade, this._excelConnection, connectionSheets,
                    this._connectionTracker, connectedWorkbookSettings, this._messageQueue,
                    this.ValidateConnectionDataLimitsAsync,
                    this._limitsValueProvider.DimensionMemberLimit,
                    this._connectedWorkbooksRepository, this._connectedWorksheetRepository,
                    this._workspaceAccessProvider,
                    (connection, changes),
                    ignorMajorChangesWarning,
                    _removeAutoFilterOnRefreshFeatureToggle);

                RefreshWorkbookView view = new RefreshWorkbookView { DataContext = vm };

                if (fromUi)
                {
                    // Local state is synced with the service before the dialog opens, so the view
                    // starts from current connection data; the dialog's close guard then blocks
                    // closing while the view model reports InProgress.
                    await vm.SyncBeforeStart(this._connectionTracker, connection, sheet, changes);
                    ShowDialogKeepingToolbarInSync(view, () => !vm.InProgress);
                }
                else
                {
                    // Without UI the refresh starts directly and no dialog is shown, so no
                    // pre-sync is done here.
                    vm.Start();
                }
            }

            return true;
        }
        #endregion

        #region Events

        #region User-initiated

        /// <summary>
        /// Shows the Settings dialog for the add-in.
        /// </summary>
        public async void ShowSettingsDialog()
        {
            // Excel rejects object-model calls while a cell is being edited, so the dialog is
            // refused until editing ends.
            if (_excelConnection.IsEditing)
            {
                DorriliaMessageBox.Show(null, UIStrings.MessageDlg_StopCellEditing);
                return;
            }

            // The continuation stays on the calling thread, which the WPF dialog created below
            // requires.
            string activeWorkbookName =
                await _excelConnection.GetNameOfActiveWorkbookAsync().ContinueOnCurrentThread();
            IWorkbookSettings connectedWorkbookSettings = FetchDefaultOrSavedWorkbookSettings(activeWorkbookName);

            SettingsViewModel settingsViewModel = new SettingsViewModel(_applicationSettingsRepository,
            new WorkbookSettingsViewModel(connectedWorkbookSettings.PreserveExcelFormatting,
                connectedWorkbookSettings.PreserveExcelFormulas, connectedWorkbookSettings.ApplyDorriliaStyling,
                connectedWorkbookSettings.InsertNewMembersOnRefresh,
                connectedWorkbookSettings.DisplayConnectionDetails, connectedWorkbookSettings), activeWorkbookName);

            var settingsView = new SettingsView();
            settingsView.DataContext = settingsViewModel;
            CallOnValueChanged();
            settingsView.ShowDialog();

            // Workbook settings are saved only when the dialog was confirmed and the active
            // workbook is a connected one; for an unconnected workbook the edited values are
            // discarded.
            if (settingsViewModel.DialogResult && _connectedWorkbooksRepository.TryGetConnectedWorkbook(activeWorkbookName, out IConnectedWorkbook connectedWorkbook))
            {
                _connectedWorkbooksRepository.SaveWorkbookSettings(connectedWorkbook, settingsViewModel.WorkbookSettings);
            }

            // Application settings are reloaded whatever the dialog result, so the cached copy
            // matches what the repository now holds.
            _currentSettings = _applicationSettingsRepository.LoadSettings();

        }

        /// <summary>
        /// Opens the Uri.
        /// </summary>
        /// <param name="url">The Uri.</param>
        public void OpenUrl(string url)
        {
            CallOnValueChanged();
            // Constructing a Uri throws on a relative or malformed string; AbsoluteUri is passed
            // so the shell opens it with the default handler.
            Process.Start(new ProcessStartInfo(new Uri(url).AbsoluteUri));
        }

        /// <summary>
        /// Opens browser to Whats New webpage
        /// </summary>
        public void WhatsNew()
        {
            OpenUrl(_limitsValueProvider.WhatsNewUri);
            // The notification flag is cleared only after OpenUrl returns; if opening the page
            // throws, the flag stays set.
            _applicationSettingsRepository.SaveHasWhatsNewNotificationSettings(false);
        }

        #endregion User-initiated

        #region System-initiated

        /// <summary>
        /// End-of-life is shown with the same Deprecated prompt type as a deprecation notice; each
        /// publish gets a new id so prompts are kept apart.
        /// </summary>
        private void HandleEolMessage(ApplicationVersionEndOfLifeMessage m)
        {
            _messageQueue.Publish(new ShowUpdateAvailablePromptMessage(Guid.NewGuid(), UpdatePromptType.Deprecated,
                m.CanPerformUpdates, m.DeprecationDate));
        }

        private void HandleDeprecatedMessage(ApplicationVersionDeprecatedMessage m)
        {
            _messageQueue.Publish(new ShowUpdateAvailablePromptMessage(Guid.NewGuid(), UpdatePromptType.Deprecated,
                m.CanPerformUpdates, m.DeprecationDate));
        }

        #endregion System-initiated

        #endregion Events

        /// <inheritdoc />
        public void Dispose()
        {
            try
            {
                // Each source is null-checked because Dispose may run on a controller whose
                // construction did not finish wiring events.
                if (_excelConnection != null)
                {
                    _excelConnection.OnSheetActivated -= ExcelApp_OnActiveSheetChanged;
                    _excelConnection.OnSheetDeactivated -= ExcelApp_OnActiveSheetDeactivated;

                    _excelConnection.OnSheetDeleted -= ExcelApp_OnSheetDeleted;
                    _excelConnection.OnWorkbookClosed -= ExcelApp_OnWorkbookClosed;
                    _excelConnection.OnWorkbookActivate -= ExcelApp_OnWorkbookActivated;
                    _excelConnection.OnSheetChange -= ExcelApp_OnSheetChange;
                }

                if (_excelToolbar != null)
                {
                    _excelToolbar.OnTaskpaneVisiblityChanged -= ExcelToolbar_OnTaskpaneVisiblityChanged;
                    _excelToolbar.RefreshedClickedEvent -= ExcelToolbar_RefreshedClickedEvent;
                }
            }
            catch (Exception exception)
            {
                // Only the message is logged and the exception is swallowed, so disposal never
                // throws to the caller.
                _log.Error("Error Disposing AppController: " + exception.Message);
            }
        }

        #region ISessionManager Implementation

        // The session id list is used for cleanup operations. We need to know about sessions even if there is no workbook open.
        /// <inheritdoc />
        public IEnumerable<string> GetSessionIds()
        {
            // The live collection is returned, so callers see ids added afterwards.
            return _sessionIds;
        }

        /// <inheritdoc />
        public void AddSessionId(string sessionId)
        {
            // No duplicate check is made here; repeated ids are kept if the collection allows
            // them.
            _sessionIds.Add(sessionId);
        }

        #endregion ISessionManager Implementation

        /// <summary>
        /// Checks if any workbooks that Excel still thinks are open have in fact been closed and sends a message if this is the case.
        /// </summary>
        /// <returns>
        /// <c>true</c> if closed workbooks were found; otherwise <c>false</c>.
        /// </returns>
        public async Task<bool> CheckIfWorkbookWasClosed()
        {
            if (supposedlyClosedWorkbooks.Any())
            {
                // Check if the workbooks are still open
                this._excelConnection.GetWorkbooks().ForEach(new Action<string>(w => supposedlyClosedWorkbooks.Remove(w)));

                if (supposedlyClosedWorkbooks.Any())
                {
                    // Run a cleanup operation if required
                    // The cleanup is awaited, not waited on, so Excel's thread stays free for the
                    // sheet reads it queues, and every stale connection is removed before the
                    // close messages below are published.
                    await CleanupConnectionSheetTracker().ContinueOnCurrentThread();

                    try
                    {
                        // Iterating over a copy lets each name be removed from the set inside the
                        // loop without invalidating the enumerator.
                        foreach (string w in supposedlyClosedWorkbooks.ToArray())
                        {
                            supposedlyClosedWorkbooks.Remove(w);

                            // send a WorkbookClosed message to trigger a cleanup 
                            if (TryGetWindowId(w, out Guid windowId))
                            {
                                _messageQueue.Publish(new OnWorkbookClosedMessage(windowId));
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }

                    // True is returned whenever at least one closed workbook remained after the
                    // open-workbook check, even if no message could be published for it.
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Cleans up sheets that are being tracked but are no longer in use.
        /// </summary>
        /// <returns>A <see cref="bool"/> indicating whether there was an attempt to remove a sheet/connection pair.</returns>
        public async Task<bool> CleanupConnectionSheetTracker()
        {
            bool result = false;

            // Find the sheets for the current connection list
            IEnumerable<(long, IConnection)> sheetLookup = _connectionTracker.Connections.Select(x =>
            {
                _connectionTracker.TryGetSheetId(x.Guid, out long id);
                return (id, x);
            });

            // ToDictionary throws on a duplicate key, so two connections that resolve to the same
            // sheet id (including the default 0 when TryGetSheetId fails) make this line throw.
            // The Any() check only avoids building from an empty sequence.
            var cleanupSheets = sheetLookup.Any() ? sheetLookup.ToDictionary(k => k.Item1, v => v.Item2) : new Dictionary<long, IConnection>();

            // Get the currently open sheets in Excel
            var workbooks = _excelConnection.GetWorkbooks();

            foreach (var w in workbooks)
            {
                // Find the sheets ids that are currently open and remove them from the cleanup list
                var wsheets = await _excelConnection.GetSheets(w);
                // Every sheet id still present in an open workbook is dropped from the candidates;
                // ids with no matching entry are ignored by Remove, so whatever is left belongs to
                // closed sheets.
                wsheets.Select(s => s.sheetId).ToList().ForEach(s => cleanupSheets.Remove(s));
            }

            // Now cleanup the connections for the sheets that were not found
            foreach (var kvp in cleanupSheets)
            {
                // The |= keeps the result true once any removal succeeds, so the method reports
                // whether at least one sheet/connection pair was removed, not whether all were.
                result |= this._connectionTracker.TryRemoveConnectionFromSheet(kvp.Value);
            }

            return result;
        }

        private static readonly ILoggingProxy _log = new Dorrilia.Plugins.Excel.GUI.Modules.LoggingFactory<AppController>().Create();

        private static object _lockObj = new object();
    }
}
