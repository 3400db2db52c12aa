/*
 * Defines the add-in's own set of user actions and maps each one to the UserActions member of the
 * same name from the process metrics library. AddinLogger.LogAction converts with this before
 * calling the generator. Unknown values fall back to NotSet.
 */
namespace Dorrilia.Logging.AddinLogger {
    using Dorrilia.Plugins.Logging.ProcessMetrics;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// A new member needs its own case in GetUserAction, or it is reported as NotSet.
    /// </summary>
    public enum LogUserActions  {
	    NotSet,
        NewConnection,
        LogIn,
        LogOut,
        PivotAndFilter,
        Refresh,
        RefreshWorkbook,
        Clone,
        VersionCheck
    }

    public class LogUserActionConverter {
        [ExcludeFromCodeCoverage]
        public static UserActions GetUserAction(LogUserActions action) {
            switch (action) {
                case LogUserActions.NotSet:
                    return UserActions.NotSet;
                case LogUserActions.NewConnection:
                    return UserActions.NewConnection;
                case LogUserActions.LogIn:
                    return UserActions.LogIn;
                case LogUserActions.LogOut:
                    return UserActions.LogOut;
                case LogUserActions.PivotAndFilter:
                    return UserActions.PivotAndFilter;
                case LogUserActions.Refresh:
                    return UserActions.Refresh;
                case LogUserActions.RefreshWorkbook:
                    return UserActions.RefreshWorkbook;
                case LogUserActions.Clone:
                    return UserActions.Clone;
                case LogUserActions.VersionCheck:
                    return UserActions.VersionCheck;
                // Catches values outside the declared members, such as (LogUserActions)42, and
                // turns them into NotSet instead of throwing.
                default:
                    return UserActions.NotSet;
            }
        }
    }
}
