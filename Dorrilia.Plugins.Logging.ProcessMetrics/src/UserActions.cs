/*
 * Names the user action that LogAction writes into its start, exception and completion log lines.
 */
namespace Dorrilia.Plugins.Logging.ProcessMetrics
{
    public enum UserActions
    {
        NotSet,
        NewConnection,
        LogIn,
        LogOut,
        PivotAndFilter,
        Refresh,
        RefreshWorkbook,
        Clone,
        VersionCheck,
        AddConnection,
        DuplicateConnection,
        EditConnection,
        InstallUpdates,
        Login,
        Logout,
        Open,
        PushToCloud,
        RefreshConnection
    }
}
