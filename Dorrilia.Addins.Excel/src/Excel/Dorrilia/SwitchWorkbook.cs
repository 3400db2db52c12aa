/*
 * Rebuilds the connection list for the active Excel workbook from JSON stored in its worksheets'
 * custom properties. The thunk reads the "connections" property of each visible sheet and
 * deserializes it into connection models. It then registers each connection's server URL with the
 * routing client by workspace id, loads the collected list into the store, and calls the
 * sheet-activation handler for the active sheet. A JSON error on any sheet stops the whole reload,
 * so no connections are loaded. SwitchWorkbook is itself an action with no payload, and its
 * instances compare equal by type.
 */
using System;
using System.Collections.Generic;
using Dorrilia.Addins.Excel.Connection.Actions;
using Dorrilia.Addins.Excel.Connection.States;
using Dorrilia.Addins.Excel.Import.Utils.Grid.Listeners;
using Dorrilia.Addins.Excel.Import.Utils.Grid.Sheet.Properties;
using Dorrilia.Addins.Excel.States;
using Dorrilia.Addins.Excel.Utils;
using Dorrilia.Redux;
using Quatavio.Service.Client;
using ExcelDna.Integration;
using log4net;
using Microsoft.Office.Interop.Excel;
using Newtonsoft.Json;
using Ninject;
using Application = Microsoft.Office.Interop.Excel.Application;
using Workbook = Microsoft.Office.Interop.Excel.Workbook;
using Worksheet = Microsoft.Office.Interop.Excel.Worksheet;

namespace Dorrilia.Addins.Excel.Dorrilia {
    public class SwitchWorkbook : IAction {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public override bool Equals(object obj) {
            return obj != null && GetType() == obj.GetType();
        }

        public override int GetHashCode() {
            return base.GetHashCode();
        }

        public static AsyncAction<AppState> ReloadMetadataAndConnectionsFromCache() {
            return async (dispatch, getState) => {
                // Reads the workbook that is active when the thunk runs, not when it is created.
                Application app = (Application) ExcelDnaUtil.Application;
                Workbook workbook = app.ActiveWorkbook;
                List<ConnectionModel> connectionModels = new List<ConnectionModel>();

                Sheets worksheets = null;
                try {
                    worksheets = workbook.Worksheets;
                    // Excel's Worksheets collection is 1-based, so i runs from 1 to Count
                    // inclusive.
                    for (int i = 1; i <= worksheets.Count; ++i) {
                        Worksheet worksheet = worksheets[i];
                        // need to access custom properties, otherwise it will fail if custom properties do not exist
                        // ReSharper disable once UnusedVariable
                        var customProperties = worksheet.CustomProperties;
                        string connectionsJSON = SheetProperties.GetCustomProperty(worksheet, "connections");
                        var visibility = worksheet.Visible;
                        // Hidden and very hidden sheets are skipped even when they hold
                        // connections, and a sheet whose property is null or empty contributes
                        // nothing.
                        if (visibility
                                .Equals(XlSheetVisibility.xlSheetVisible) && !string.IsNullOrEmpty(connectionsJSON)) {
                            List<ConnectionModel> workbookSheets =
                                StateSerializer<List<ConnectionModel>>.Deserialize(connectionsJSON);

                            // Connections from all visible sheets accumulate in sheet order into
                            // one list.
                            connectionModels.AddRange(workbookSheets);
                        }
                    }

                    // add server addresses in the API client.
                    foreach (ConnectionModel conn in connectionModels) {
                        // Called once per connection, so connections that share a workspace repeat
                        // the same workspace id and URL pair.
                        Store.NinjectKernel.Get<RoutingQuatavioServiceClient>()
                             .TryAddServerAddress(conn.WorkspaceId, conn.ServerUrl);
                    }

                    // Dispatched only after every sheet has been read and every address
                    // registered.
                    dispatch(ConnectionActions.LoadConnections(connectionModels));
                    // The activation handler is called directly with the active sheet after the
                    // connections are loaded.
                    SheetListener.ApplicationOnSheetActivate(app.ActiveSheet);
                } catch (JsonException ex) {
                    // Only JSON errors are caught here. A bad property on any sheet skips
                    // LoadConnections, so connections from every sheet are discarded.
                    log.Error("Connections cache was wrong, all stored connections are corrupted.", ex);
                }
            };
        }
    }
}
