/*
 * Holds nine immutable flags for windows and warnings. A new state is made in one of two ways:
 * with every flag given, or from a previous state plus an anonymous object of changes.
 * StateChanges.Pick matches the members of that object by name without regard to case, and flags
 * not named keep their previous value.
 */
namespace Dorrilia.Addins.Excel.States
{
    /// <summary>
    /// Which windows and warnings are shown. The connection wizard opens and closes with ShowManageConnections.
    /// </summary>
    public class NavigationState
    {
        public NavigationState(bool showTaskPane, bool showAuthentication, bool showConnectWizard, bool showManageConnections,
            bool showAbout, bool showPivotWarning, bool closeManually, bool showConflict, bool showMetadataStaleWarning)
        {
            ShowTaskPane = showTaskPane;
            ShowAuthentication = showAuthentication;
            ShowConnectWizard = showConnectWizard;
            ShowManageConnections = showManageConnections;
            ShowAbout = showAbout;
            ShowPivotWarning = showPivotWarning;
            CloseManually = closeManually;
            ShowConflict = showConflict;
            ShowMetadataStaleWarning = showMetadataStaleWarning;
        }

        /// <summary>
        /// The arguments are positional and must keep the main constructor's order. A null or
        /// missing member keeps the previous flag, because the default of a bool is not null. The
        /// third argument reads the ShowManageConnections change. So new NavigationState(previous,
        /// new { ShowManageConnections = true }) turns on both ShowConnectWizard and
        /// ShowManageConnections and leaves the other seven flags as they were.
        /// </summary>
        public NavigationState(NavigationState previous, object changes) : this(
            StateChanges.Pick(changes, nameof(ShowTaskPane), previous.ShowTaskPane),
            StateChanges.Pick(changes, nameof(ShowAuthentication), previous.ShowAuthentication),
            StateChanges.Pick(changes, nameof(ShowManageConnections), previous.ShowConnectWizard),
            StateChanges.Pick(changes, nameof(ShowManageConnections), previous.ShowManageConnections),
            StateChanges.Pick(changes, nameof(ShowAbout), previous.ShowAbout),
            StateChanges.Pick(changes, nameof(ShowPivotWarning), previous.ShowPivotWarning),
            StateChanges.Pick(changes, nameof(CloseManually), previous.CloseManually),
            StateChanges.Pick(changes, nameof(ShowConflict), previous.ShowConflict),
            StateChanges.Pick(changes, nameof(ShowMetadataStaleWarning), previous.ShowMetadataStaleWarning))
        {
        }

        public bool ShowTaskPane { get; }
        public bool ShowAuthentication { get; }
        public bool ShowConnectWizard { get; }
        public bool ShowManageConnections { get; }
        public bool ShowAbout { get; }
        public bool ShowPivotWarning { get; }
        public bool CloseManually { get; }
        public bool ShowConflict { get; }
        public bool ShowMetadataStaleWarning { get; }
    }
}
