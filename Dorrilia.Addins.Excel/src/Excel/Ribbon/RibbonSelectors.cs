using System;
using Dorrilia.Addins.Excel.Connection.States;
using Dorrilia.Addins.Excel.Models;
using Dorrilia.Addins.Excel.Selectors;
using Dorrilia.Addins.Excel.States;
using Dorrilia.Addins.Excel.Utils;

namespace Dorrilia.Addins.Excel.Ribbon
{
    public static class RibbonSelectors
    {
        /// <summary>
        /// Formatted once from the resource pattern with the full version, then reused for every
        /// ribbon model.
        /// </summary>
        public static readonly string AddinVersion =
            string.Format(Properties.Resources.About_Version, VersioningHelper.Instance.FullVersion);

        /// <summary>
        /// The year is read at type initialization, so it stays fixed for as long as the process
        /// runs.
        /// </summary>
        public static readonly string AddinCopyright = "© " + DateTime.Now.Year + " Dorrilia, Inc. All Rights Reserved.";

        public static Selector<AppState, RibbonModel> RibbonSelector =
            new Selector<AppState, RibbonModel>(state =>
            {
                var connectionState = state.Connection;
                var importState = state.Import;
                var authState = state.Authentication;
                var navigationState = state.Navigation;

                // Ribbon controls are enabled only while no import is running. The running flag is
                // also passed on separately.
                var enabledState = !importState.Running;
                // Being logged in requires only a non-empty token. Manage connections, and the
                // check that combines a selected connection with login, also require a non-empty
                // user.
                var isLoggedIn = !string.IsNullOrEmpty(authState.Token);
                var hasSelectedConnection = !string.IsNullOrEmpty(connectionState?.SelectedConnection);
                var showAuthentication = navigationState.ShowAuthentication;
                var showConnectionWizard = navigationState.ShowConnectWizard;
                var showManageConnection = navigationState.ShowManageConnections &&
                                           !string.IsNullOrEmpty(authState.User) &&
                                           !string.IsNullOrEmpty(authState.Token);
                var showAbout = navigationState.ShowAbout;
                var showPivotWarning = navigationState.ShowPivotWarning;

                // Like hasSelectedConnection, this rejects both a null and an empty
                // SelectedConnection.
                var hasSelectedConnectionAndLoggedIn = connectionState != null &&
                                                       !string.IsNullOrEmpty(connectionState.SelectedConnection) &&
                                                       !string.IsNullOrEmpty(authState.User) &&
                                                       !string.IsNullOrEmpty(authState.Token);
                // When connectionState is null, the lifted comparison null > 0 is false, so import
                // is hidden.
                var showImport = connectionState?.Connections.Count > 0;
                var closeManually = navigationState.CloseManually;
                // With no selected connection, adding a stack is disabled. Otherwise it is
                // disabled only when the selected connection's DisplayState.Format is true. A
                // missing connection or DisplayState yields false and leaves it enabled.
                var disableAddStack = string.IsNullOrEmpty(connectionState?.SelectedConnection) ? true :
                                      connectionState.GetSelectedConnection()?.DisplayState?.Format == true;
                // The default is the reverse of the line above: with no selected connection,
                // adding rows and columns stays enabled. Otherwise it is disabled only when
                // DisplayState.Formula is true.
                var disableAddRowColumn = string.IsNullOrEmpty(connectionState?.SelectedConnection) ? false :
                                          connectionState.GetSelectedConnection()?.DisplayState?.Formula == true;
                var running = state.Import.Running;
                var firstName = authState.FirstName;
                var showConflict = navigationState.ShowConflict;
                var showMetadataStaleWarning = navigationState.ShowMetadataStaleWarning;
                // A missing login gives a null session id instead of throwing.
                var sessionId = authState.Login?.SessionId;

                return new RibbonModel(enabledState,
                    isLoggedIn,
                    hasSelectedConnection,
                    showAuthentication,
                    showConnectionWizard,
                    hasSelectedConnectionAndLoggedIn,
                    showImport,
                    showManageConnection,
                    showAbout,
                    showPivotWarning,
                    showMetadataStaleWarning,
                    closeManually,
                    disableAddStack,
                    disableAddRowColumn,
                    running,
                    AddinVersion,
                    AddinCopyright,
                    firstName,
                    showConflict,
                    sessionId);
            });
    }
}
